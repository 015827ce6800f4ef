/*
 * Opens a help HTML file in a browser. It tries, in turn, the browser the user chose for http
 * links, Edge at a fixed install path, and then Internet Explorer. If any of these throws, it
 * falls back to starting iexplore.exe directly, then to starting the help home page, and finally
 * to a message box naming that home page.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class HtmlViewer
    {
        public static void OpenHtmlPage(string htmlFilePathWithHash, string helpHomePage, IKMessageBoxService messageBoxService)
        {
            try
            {
                // Each launcher returns true once it has started a process, which ends the chain;
                // false moves on to the next one.
                if (launchByUserChoosedBrowser(htmlFilePathWithHash)) { return; }

                if (launchByEdge(htmlFilePathWithHash)) { return; }

                launchByIE(htmlFilePathWithHash);

            }
            catch
            {
                try
                {
                    Process.Start("iexplore.exe", htmlFilePathWithHash);
                }
                catch
                {
                    try
                    {
                        Process.Start(helpHomePage);
                    }
                    catch
                    {
                        messageBoxService.ShowDialogue(string.Format(KsLanguage.LAN.FILE_DOES_NOT_EXIST, helpHomePage));
                    }
                }
            }
        }

        private static bool launchByUserChoosedBrowser(string url)
        {
            string client = null;

            // Reads the per-user ProgId for http links. If the key or value is absent, or the
            // ProgId matches none of the names below, client stays null and the method returns
            // false.
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                if (key != null)
                {
                    object progId = key.GetValue("Progid");

                    if (progId != null )
                    {
                        // The ProgId is lower-cased and checked for these substrings in this
                        // order. The first hit picks a bare executable name, which Process.Start
                        // must then resolve.
                        if (progId.ToString().ToLower().Contains("msedgehtm")) { client = "msedge.exe"; }
                        else if (progId.ToString().ToLower().Contains("chrome")) { client = "chrome.exe"; }
                        else if (progId.ToString().ToLower().Contains("firefox")) { client = "firefox.exe"; }
                        else if (progId.ToString().ToLower().Contains("safari")) { client = "safari.exe"; }
                        else if (progId.ToString().ToLower().Contains("opera")) { client = "opera.exe"; }
                    }
                }
            }

            if (client != null)
            {
                // Quotes around the path let a path with spaces reach the browser as a single
                // argument.
                Process.Start(new ProcessStartInfo(client, "\"" + url + "\""));
                return true;
            }
            return false;
        }

        private static bool launchByEdge(string htmlFilePathWithHash)
        {
            // Only the 32-bit Program Files location is checked, so an Edge installed elsewhere
            // falls through to Internet Explorer.
            string edgeBrowserPath = @"C:\Program Files (x86)\Microsoft\Edge\Application\msedge.exe";

            if (File.Exists(edgeBrowserPath))
            {
                Process.Start(edgeBrowserPath, "\"" + htmlFilePathWithHash + "\"");
                return true;
            }
            return false;
        }

        private static void launchByIE(string htmlFilePathWithHash)
        {
            // Unlike the other launchers, this one passes the path without quotes.
            Process.Start("iexplore.exe", htmlFilePathWithHash);
        }
    }
}
