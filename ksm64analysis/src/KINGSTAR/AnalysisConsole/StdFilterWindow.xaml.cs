/*
 * Hosts the standard filter dialog as a window that is hidden, not destroyed, when closed.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Interaction logic for StdFilterWindow.xaml
    /// </summary>
    public partial class StdFilterWindow : Window
    {
        public StdFilterWindow()
        {
            InitializeComponent();
            // Cancelling the close and hiding keeps this instance and its bound state alive, so
            // the window can be shown again.
            Closing += (s,e) => { e.Cancel = true; Hide(); };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
