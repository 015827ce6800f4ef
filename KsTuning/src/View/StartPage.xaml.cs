/*
 * Code-behind for the start page: at run time its data context is Locator.StartPageVM, a
 * recent-file button reopens its file once SaveUnsavedChanges allows it, and the help buttons open
 * HTML pages through HtmlViewer.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.AppCore;
using KsTuning.Controls;
using KsTuning.ViewModel;

namespace KsTuning.View
{
    /// <summary>
    /// StartPage.xaml 的交互逻辑
    /// </summary>
    public partial class StartPage : KUserControl
    {
        public StartPage()
        {
            InitializeComponent();

            // Skipped in the designer so Locator is not touched at design time.
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                this.DataContext = Locator.StartPageVM;
            }
        }

        public StartPageVM VM
        {
            get { return this.DataContext as StartPageVM; }
        }

        private async void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext must be a RecentInfo, otherwise this cast throws
            // InvalidCastException.
            RecentInfo recentInfo = (RecentInfo)((Button)sender).DataContext;

            // Returns early when SaveUnsavedChanges reports CancelAction.Yes, so the file is
            // neither checked nor opened.
            if (CancelAction.Yes == Locator.SaveLoadHelper.SaveUnsavedChanges())
            {
                return;
            }

            string filePath = recentInfo.FilePath;
            if (!System.IO.File.Exists(filePath))
            {
                RennoLix.KINGSTAR.AppCore.KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.FILE_NOT_EXIST);
                // A missing file is dropped from the recent list.
                VM.GuiCore.RecentFiles.Remove(filePath);
                return;
            }

            await Locator.SaveLoadHelper.OpenFileCore(filePath);
        }

        private void btnWorkPage_Click(object sender, RoutedEventArgs e)
        {
            Utils.HtmlViewer.OpenHtmlPage(Constants.WORK_WITH_TUNING_CONSOLE_PAGE, Constants.MOTION_RUNTIME_HELP_HOME_PAGE);
        }

        private void uiPage_Click(object sender, RoutedEventArgs e)
        {
            Utils.HtmlViewer.OpenHtmlPage(Constants.TUNING_CONSOLE_UI_PAGE, Constants.MOTION_RUNTIME_HELP_HOME_PAGE);
        }

        private void btnViewHelp_Click(object sender, RoutedEventArgs e)
        {
            Utils.HtmlViewer.OpenHtmlPage(Constants.TUNING_CONSOLE_HOME_PAGE, Constants.MOTION_RUNTIME_HELP_HOME_PAGE);  
        }
    }
}
