using System.Windows;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Asks how the exported rows are ordered: true by time, false as the chart holds them, null
    /// when the dialog is closed without a choice.
    /// </summary>
    public partial class ExportModeView : Window
    {
        public ExportModeView()
        {
            InitializeComponent();
        }

        public bool? ReorderByTime { get; private set; }

        private void reorderByTime_Click(object sender, RoutedEventArgs e)
        {
            ReorderByTime = true;
            Close();
        }

        private void keepCurrentOrdering_Click(object sender, RoutedEventArgs e)
        {
            ReorderByTime = false;
            Close();
        }
    }
}
