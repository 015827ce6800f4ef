/*
 * Dialog that hosts NewIoPlcVarVM for one I/O module and closes with DialogResult true only when
 * its OkCommand succeeds.
 */
using System.Windows;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for NewIoPlcVar.xaml
    /// </summary>
    public partial class NewIoPlcVar : Window
    {
        public NewIoPlcVar(uint ioLength, IoCamp io, IoType ioType)
        {

            InitializeComponent();
            DataContext = new NewIoPlcVarVM(RennoToLocator.AlFramework, Locator.VariableNameValidator, ioLength, io, ioType);
        }

        public NewIoPlcVarVM VM
        {
            get { return (NewIoPlcVarVM)DataContext; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // On false the dialog stays open so the input can be corrected.
            if (VM.OkCommand())
            {
                DialogResult = true;
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }
    }
}
