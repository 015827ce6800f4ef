/*
 * Edits the subsystem's DLL search path by building the whole new folder list and running
 * SearchPathCmd with it. Neither edit changes the list box itself. The list is rebuilt from the
 * stored folders by UpdateSearchPathGui, which the page calls when it loads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The Search Path page: the folders where the subsystem looks for real-time DLLs, refreshed
    /// after each search path command.
    /// </summary>
    public partial class SearchPath : Page
    {
        public SearchPath()
        {
            InitializeComponent();
        }

        public void UpdateSearchPathGui()
        {
            SearchPathList.Items.Clear();
            foreach (var folder in StoredFolders)
            {
                SearchPathList.Items.Add(new ListBoxItem { Content = folder });
            }
        }

        /// <summary>
        /// A null stored path reads as an empty list, so Concat and Where below never see null.
        /// </summary>
        static string[] StoredFolders => RoutedCommands.ConfigSubsystem.SearchPath ?? new string[0];

        static void SetSearchPath(IEnumerable<string> folders)
        {
            // Folders are joined with ';' into one string, e.g. "C:\a" and "D:\b" give
            // "C:\a;D:\b".
            RoutedCommands.SearchPathCmd.Execute(string.Join(";", folders), RoutedCommands.BoundWindow);
        }

        void AddSearchPathClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(NewSearchPathTextBox.Text))
            {
                return;
            }
            // The trimmed text is appended at the end; a folder already in the list is not checked
            // for and can be added twice.
            SetSearchPath(StoredFolders.Concat(new[] { NewSearchPathTextBox.Text.Trim() }));
            NewSearchPathTextBox.Clear();
        }

        void RemoveSearchPathClick(object sender, RoutedEventArgs e)
        {
            var index = SearchPathList.SelectedIndex;
            if (index >= 0)
            {
                // Removes by position, which relies on the list box holding the stored folders in
                // the same order. For example, index 1 of [a, b, c] sends "a;c".
                SetSearchPath(StoredFolders.Where((_, i) => i != index));
            }
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_search_path).ToString());
            UpdateSearchPathGui();
        }
    }
}
