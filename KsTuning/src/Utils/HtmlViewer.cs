/*
 * Opens a help page in a browser, falling back step by step: first the browser picked from the
 * user's http association, then Internet Explorer, then the help home page handed to the shell. If
 * all three throw, a message reports the home page as missing. launchByDefaultBrowser reads the
 * ProgId under the current user's UserChoice registry key and maps it to an executable by
 * substring, defaulting to iexplore.exe.
 */
using System;
using System.Diagnostics;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using Microsoft.Win32;

namespace KsTuning.Utils
{
    public class HtmlViewer
    {
        #region public methods

        /// <summary>
        /// Each attempt that throws, for any exception type, moves on to the next.
        /// </summary>
        public static void OpenHtmlPage(string htmlFilePathWithHash, string helpHomePage)
        {
            try
            {
                launchByDefaultBrowser(htmlFilePathWithHash);
            }

            catch
            {
                try
                {
                    Process.Start("iexplore", htmlFilePathWithHash);
                }

                catch
                {
                    try
                    {
                        // A single path argument is opened through its shell file association.
                        Process.Start(helpHomePage);
                    }

                    catch
                    {
                        KMessageBox.Show(Locator.MainWindow,
                        string.Format(KsLanguage.LAN.FILE_DOES_NOT_EXIST, helpHomePage));
                    }
                }
            }
        }

        #endregion
        #region private methods

        static void launchByDefaultBrowser(string url)
        {
            // Kept when the key or its Progid value is missing, or no known name matches.
            var browserExeFile = "iexplore.exe";
            var defaultBrowser = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";

            using (var rawUserChoice = Registry.CurrentUser.OpenSubKey(defaultBrowser))
            {
                if (rawUserChoice != null)
                {
                    var browserName = rawUserChoice.GetValue("Progid");

                    if (browserName != null)
                    {
                        string browserNameLowerCase = browserName.ToString().ToLower();

                        // Checks run in this order on the lowercased ProgId, and the first hit
                        // wins; for example ChromeHTML becomes chromehtml, which contains chrome,
                        // giving chrome.exe.
                        if (browserNameLowerCase.Contains("chrome"))
                        {
                            browserExeFile = "chrome.exe";
                        }

                        else if (browserNameLowerCase.Contains("firefox"))
                        {
                            browserExeFile = "firefox.exe";
                        }

                        else if (browserNameLowerCase.Contains("safari"))
                        {
                            browserExeFile = "safari.exe";
                        }

                        else if (browserNameLowerCase.Contains("opera"))
                        {
                            browserExeFile = "opera.exe";
                        }
                    }
                }
            }

            // The URL is quoted so a path with spaces stays one argument; if the start fails, the
            // exception reaches OpenHtmlPage, which tries Internet Explorer next.
            var startInfo = new ProcessStartInfo(browserExeFile, "\"" + url + "\"");
            Process.Start(startInfo);
        }

        #endregion
    }
}
