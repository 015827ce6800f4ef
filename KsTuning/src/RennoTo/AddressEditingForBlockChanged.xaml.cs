using System.Windows;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Asks for a free register address after a Modbus variable's block changed.
    /// </summary>
    public partial class AddressEditingForBlockChanged : Window
    {
        public AddressEditingForBlockChanged()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes only while the typed address is valid.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (!((AddressEditingForBlockChangedVM)DataContext).HasErrors)
                DialogResult = true;
        }
    }
}
