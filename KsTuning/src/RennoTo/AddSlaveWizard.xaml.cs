/*
 * Opens the wizard over the shared view model from RennoToLocator and starts it at once. A
 * CloseScanBusWizardMessage closes the window, and its IsCancelingWizard flag decides whether
 * Closing asks the user first. On Closed, the window unregisters from the messenger and calls
 * Exit, so the steps learn that the wizard ended.
 */
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// The add-slave wizard window: select, match, configure and save. A close that cancels the
    /// wizard asks the user first.
    /// </summary>
    public partial class AddSlaveWizard : Window
    {
        /// <summary>
        /// True by default, so closing from the title bar asks for confirmation.
        /// </summary>
        private bool _needConfirm = true;

        public AddSlaveWizard()
        {
            InitializeComponent();
            var wizardVM = RennoToLocator.AddSlaveWizardVM;
            DataContext = wizardVM;
            // Runs before Start, because in this mode Start opens the configure page directly.
            if (wizardVM.AddAllDevicesMode)
                RennoToLocator.ConfigSlaveVM.PrepareAddAllDevices();
            wizardVM.Start();

            Messenger.Default.Register<CloseScanBusWizardMessage>(this, msg =>
            {
                // A saving close skips the question; only a cancelling one asks.
                _needConfirm = msg.IsCancelingWizard;
                Close();
            });
            Closing += AddSlaveWizard_Closing;
            Closed += (s, e) =>
            {
                Messenger.Default.Unregister(this);
                wizardVM.Exit();
            };
        }

        private void AddSlaveWizard_Closing(object sender, CancelEventArgs e)
        {
            if (_needConfirm && KMessageBox.Show(this, LAN.ARE_U_SURE_TO_CANCEL_MATCHING, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                e.Cancel = true;
        }
    }
}
