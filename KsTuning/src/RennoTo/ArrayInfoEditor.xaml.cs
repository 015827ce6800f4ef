using System.Windows;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Edits the dimensions of a Modbus variable's array; OK runs the view model's OkCommand, which sets
    /// its ResultInfo.
    /// </summary>
    public partial class ArrayInfoEditor : Window
    {
        public ArrayInfoEditor()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
