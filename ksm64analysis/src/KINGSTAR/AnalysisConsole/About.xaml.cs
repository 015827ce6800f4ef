/*
 * Shows the About window and opens its links: a hyperlink with a Tag opens that file from the
 * Licenses folder beside the running assembly, while one without a Tag opens its own URI. AboutVM
 * supplies the localized title and version text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                var localPath = ((System.Windows.Documents.Hyperlink)sender).Tag;
                var uri = (localPath != null) ? Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Licenses", localPath.ToString()) : e.Uri.AbsoluteUri;
                Process.Start(new ProcessStartInfo(uri));
                // The event is marked handled only after Process.Start succeeds. Any exception,
                // such as a missing license file, is swallowed, so nothing opens and no error is
                // shown.
                e.Handled = true;
            }
            catch (Exception) { }
        }
    }

    public class AboutVM
    {
        public AboutVM()
        {
            WindowTitle = KsLanguage.LAN.ANALYSIS_CONSOLE;
            ApplicationName = KsLanguage.LAN.ANALYSIS_CONSOLE;
        }

        public string WindowTitle { get; set; }

        public string ApplicationName { get; set; }

        public string CopyRightText => "Copyright © 2025 Example Vendor, Inc.";

        public string VersionText => $"{KsLanguage.LAN.VERSION} 4.5.5.5326";
    }
}
