/*
 * Dialog window that wraps an AssignIoPlcVarVM built from the given I/O module, length and type.
 * It closes on Cancel, on an OK that succeeds, or when a CloseAssingIoWindowMessage arrives
 * through the default messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.TuningCore;
using System.Windows;


namespace KsTuning.RennoTo
{
    public partial class AssignIoPlcVar : Window
    {
        public AssignIoPlcVar(IoCamp io, uint ioLength, IoType type)
        {
            InitializeComponent();
            // The close is queued with BeginInvoke on the application dispatcher, so it runs later
            // on the UI thread rather than inside the sender's call.
            Messenger.Default.Register<CloseAssingIoWindowMessage>(this, _ => Application.Current.Dispatcher.BeginInvoke((System.Action)(() => Close())));
            DataContext = new AssignIoPlcVarVM(io, RennoToLocator.AlFramework, ioLength, type, Locator.Modules);
        }

        public AssignIoPlcVarVM VM
        {
            get
            {
                return (AssignIoPlcVarVM)DataContext;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open when OKCommand returns false.
            if (VM.OKCommand())
                Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
      
    }
}
