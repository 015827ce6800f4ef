/*
 * Code-behind for the start page. It binds itself to the shared StartPageVM once loaded. Clicking
 * a recent-file entry asks to save pending work, then either opens the file through the project
 * loader or, if the file is gone, reports this and drops it from the recent list. The remaining
 * buttons open help pages.
 */
using KsTuning.Controls;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;

namespace KsTuning
{
    public partial class StartPage : KUserControl
    {
        public StartPage()
        {
            InitializeComponent();

            // The view model is attached only on Loaded; until then DataContext stays null and VM
            // returns null.
            DataContext = null;

            Loaded += (s, e) =>
            {
                // In the designer the Locator is not used, so design-time rendering does not build
                // the real view model.
                if (!ViewModelBase.IsInDesignModeStatic)
                {
                    DataContext = Locator.StartPageVM;
                }
            };
        }

        /// <summary>
        /// Null whenever DataContext is not a StartPageVM, including before Loaded has run.
        /// </summary>
        public StartPageVM VM => DataContext as StartPageVM;

        private async void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;

            // Each recent-file button is bound to one RecentInfo, so its DataContext carries the
            // path; any other DataContext makes this cast throw.
            var recentInfo = (RecentInfo)button.DataContext;

            // If the user cancels the save prompt, nothing else happens, not even the existence
            // check.
            if (Locator.ProjectSaver.AskToSaveUnsavedChanges() == CancelAction.True)
            {
                return;
            }

            var filePath = recentInfo.FilePath;
            
            if (!File.Exists(filePath))
            {
                KMessageBox.Show(Locator.MainWindow, LAN.FILE_NOT_EXIST);
                // Removing the path from RecentFiles fires its CollectionChanged, which makes
                // StartPageVM rebuild RecentInfos, so the stale button disappears.
                VM.ProjectState.RecentFiles.Remove(filePath);

                return;
            }

            await Locator.ProjectLoader.OpenKstFileCore(filePath);
        }

        private void btnWorkPage_Click(object sender, RoutedEventArgs e)
        {
            // Each help button passes a page link plus the help home page link and the message box
            // service to the same viewer call.
            HtmlViewer.OpenHtmlPage(DocumentLinks.Tools_ConfigTool_WorkWithConfigurationTool, DocumentLinks.MOTION_RUNTIME_HELP_HOME_PAGE, Locator.KMessageBoxService);
        }

        private void uiPage_Click(object sender, RoutedEventArgs e)
        {
            HtmlViewer.OpenHtmlPage(DocumentLinks.Tools_ConfigTool_UserInterface, DocumentLinks.MOTION_RUNTIME_HELP_HOME_PAGE, Locator.KMessageBoxService);
        }
        private void btnViewHelp_Click(object sender, RoutedEventArgs e)
        {
            HtmlViewer.OpenHtmlPage(DocumentLinks.Tools_ConfigTool, DocumentLinks.MOTION_RUNTIME_HELP_HOME_PAGE, Locator.KMessageBoxService);
        }
    }
}
