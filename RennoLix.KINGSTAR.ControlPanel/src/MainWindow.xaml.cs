/*
 * Hosts the main, about and document views and switches between them when OnPageChanged messages
 * arrive; the window title comes from MainWindowTitleGetter.
 */
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System.Reflection;
using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class MainWindow : Window
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MainWindow()
        {
            InitializeComponent();
            Title = MainWindowTitleGetter.GetTitle();

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<OnPageChanged>(this, d =>
            {
                // The view matching the Page becomes Visible and the others Hidden, so they keep
                // their layout space; a page outside these three hides all of them.
                mainView.Visibility = d.Page == Page.Main ? Visibility.Visible : Visibility.Hidden;
                aboutView.Visibility = d.Page == Page.About ? Visibility.Visible : Visibility.Hidden;
                documentView.Visibility = d.Page == Page.Document ? Visibility.Visible : Visibility.Hidden;
            });
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When the setting is on, a modal MinimizeToTaskbar dialog owned by this window is
            // shown; the close itself is not cancelled here.
            if (Locator.SettingsManager.Settings.ShowMinimizeToTaskbarMessage) new MinimizeToTaskbar() { Owner = this }.ShowDialog();
        }
    }
}
