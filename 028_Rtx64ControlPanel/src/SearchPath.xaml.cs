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
            foreach (var folder in RoutedCommands.ConfigSubsystem.SearchPath ?? new string[0])
            {
                SearchPathList.Items.Add(new ListBoxItem { Content = folder });
            }
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(4001009.ToString());
            UpdateSearchPathGui();
        }
    }
}
