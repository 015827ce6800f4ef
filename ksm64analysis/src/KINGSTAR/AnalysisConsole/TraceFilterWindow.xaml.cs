/*
 * Hosts the trace filter dialog as a window that is hidden, not destroyed, when closed.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Interaction logic for TraceFilterWindow.xaml
    /// </summary>
    public partial class TraceFilterWindow : Window
    {
        public TraceFilterWindow()
        {
            InitializeComponent();
            // Cancelling the close keeps this instance and its bound state for the next time it is
            // shown.
            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
