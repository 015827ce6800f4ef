/*
 * Code-behind for the connection settings view. When the view is loaded it captures the LogicLab
 * window handle, and its About button opens a modal About dialog.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System.Windows;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for ConnectionSettingsView.xaml
    /// </summary>
    public partial class ConnectionSettingsView
    {
        public ConnectionSettingsView()
        {
            InitializeComponent();
            // WPF can raise Loaded more than once when the element is reattached, so the handle
            // capture may run again.
            this.Loaded += ConnectionSettingsView_Loaded;
        }

        void ConnectionSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            LogicLabMainWindow.CaptureLogicLabWindowHandle();
        }
 
        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            About window = new About();
            window.DataContext = new AboutVM
            {
                WindowTitle = LAN.KINGSTAR_LOGICLAB,
                ImgSource = "pack://application:,,,/KsTuning;component/Images/LogicLab.png",
                ApplicationName = "LogicLab"
            };
            // The dialog is owned by the main window before ShowDialog, which blocks until the
            // dialog closes.
            Locator.MainWindow.OwnWindow(window);
            window.ShowDialog();
        }
    }
}
