using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The Tuning Console's window: the sidebar, the hardware list and the function shown. It owns
    /// the program's dialogs and shows its toast messages.
    /// </summary>
    public partial class MainWindow : Window, IWindow, IToastMessageShower
    {
        private bool _isClosingConfirmed;

        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
        }

        private MainWindowVM VM => DataContext as MainWindowVM;

        /// <summary>
        /// The view models are taken here rather than in the constructor: the container builds
        /// this window, and several of them depend on it (IWindow, IToastMessageShower).
        /// </summary>
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = Locator.MainWindowVM;
            VM.SidePanelWidth = App.SettingsManager.Settings.HwListWidth;
            sidebar.DataContext = Locator.SidebarVM;
            hardwareList.DataContext = Locator.HardwareListVM;
            projectFunctions.DataContext = Locator.MainContentVM;
            content.DataContext = Locator.MainContentVM;
            devicePanelHost.Content = new DevicePanel();

            await Locator.LaunchStateConfigurator.OnMainWindowLoaded();
        }

        /// <summary>
        /// The close waits for the view model (settings, unsaved changes, the runtime); a cancelled
        /// save prompt keeps the window open.
        /// </summary>
        private async void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_isClosingConfirmed || VM == null)
                return;

            e.Cancel = true;
            if (await VM.OnWindowClosing())
            {
                _isClosingConfirmed = true;
                await Dispatcher.InvokeAsync(Close);
            }
        }

        /// <summary>
        /// The axes and IO modules are two lists over one selection (Modules.SelectedModule):
        /// picking in one clears the other.
        /// </summary>
        private void lbModules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            Locator.Modules.SelectedModule = (IModuleCamp)e.AddedItems[0];
            var other = sender == lbAxes ? lbIo : lbAxes;
            other.SelectedItem = null;
        }

        private async void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            await Locator.ProjectLoader.OpenKstFile_WithDialog();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Locator.ProjectSaver.SaveKst_WithDialog();
        }

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            Locator.ProjectSaver.SaveKstAs_WithDialog();
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            var window = new About { DataContext = new AboutVM() };
            OwnWindow(window);
            window.ShowDialog();
        }

        public bool OwnWindow(Window windowToBeOwned)
        {
            if (windowToBeOwned == this || !IsLoaded)
                return false;

            windowToBeOwned.Owner = this;
            return true;
        }

        public void ShowToastMessage(string msg, MessageDuration time = MessageDuration.Short)
        {
            toast.ShowToastMessage(msg, time);
        }
    }
}
