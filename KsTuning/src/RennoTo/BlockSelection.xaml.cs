using System.Windows;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Picks the Modbus block of a new variable.
    /// </summary>
    public partial class BlockSelection : Window
    {
        public BlockSelection()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
