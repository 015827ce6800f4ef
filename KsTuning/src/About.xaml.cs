/*
 * Shows the About window and opens its hyperlinks in the shell. A link carrying a Tag opens the
 * file of that name from a Licenses folder next to the running assembly. Any other link opens its
 * own URI.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.IO;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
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
                object tag = ((Hyperlink)sender).Tag;
                string url;
                if (tag != null)
                {
                    url = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Licenses", tag.ToString());
                }
                else
                {
                    url = e.Uri.AbsoluteUri;
                }

                // Any failure in building the path or starting the process is swallowed, which
                // leaves e.Handled false.
                Process.Start(new ProcessStartInfo(url));
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
