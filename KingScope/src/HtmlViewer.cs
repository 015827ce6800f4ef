/*
 * Opens a help page by trying three routes in order. First it uses a browser picked from the
 * user's http association in the registry. If that fails it tries Internet Explorer with the same
 * path. If that fails too, it hands the help home page to Process.Start. Any exception in one step
 * moves on to the next, and only when all three fail is a message naming the home page shown.
 */
using System.Diagnostics;
using System.Windows;
using KsLanguage;
using Microsoft.Win32;

namespace RennoLix.KINGSTAR.Scope
{
    public class HtmlViewer
    {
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
                    //IE works fine
                    Process.Start("iexplore", htmlFilePathWithHash);
                }
                catch
                {
                    try
                    {
                        //fall back to default browser
                        Process.Start(helpHomePage);
                    }
                    catch
                    {
                        MessageBox.Show(string.Format(LAN.FILE_DOES_NOT_EXIST, helpHomePage));
                    }
                }
            }
        }

        private static void launchByDefaultBrowser(string url)
        {
            // Internet Explorer stays the choice when the registry key or the Progid value is
            // missing, or when the value names none of the four browsers checked below.
            var defaultBrowserExe = "iexplore.exe"; // default: Internet explorer

            // check windows registry for the user's default setting of browser
            const string RegPath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
            using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(RegPath))
            {
                if (userChoiceKey != null)
                {
                    object progIdValue = userChoiceKey.GetValue("Progid");
                    if (progIdValue != null)
                    {
                        // Matching is a lower-cased substring test applied in this order. For
                        // example, a Progid containing "chrome" selects chrome.exe even if it also
                        // contains another browser's name.
                        if (progIdValue.ToString().ToLower().Contains("chrome"))
                            defaultBrowserExe = "chrome.exe";
                        else if (progIdValue.ToString().ToLower().Contains("firefox"))
                            defaultBrowserExe = "firefox.exe";
                        else if (progIdValue.ToString().ToLower().Contains("safari"))
                            defaultBrowserExe = "safari.exe";
                        else if (progIdValue.ToString().ToLower().Contains("opera"))
                            defaultBrowserExe = "opera.exe";
                    }
                }
            }

            // The URL is quoted so a path with spaces reaches the browser as one argument. If the
            // executable cannot be started, the exception goes back to OpenHtmlPage, which then
            // tries its next route.
            Process.Start(new ProcessStartInfo(defaultBrowserExe, "\"" + url + "\""));
        }
    }
}
