/*
 * Window whose closing asks the user to confirm cancelling, unless a
 * CloseDeviceMatchingWizardMessage arrives with IsCancelingWizard false. The message handler sets
 * the flag before calling Close, so the Closing handler reads it.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.ComponentModel;
using System.Windows;

namespace KsTuning;

public partial class DeviceMatchingView : Window
{
    bool _needConfirm = true;

    public DeviceMatchingView()
    {
        InitializeComponent();
        Messenger.Default.Register<CloseDeviceMatchingWizardMessage>(this, msg =>
        {
            _needConfirm = msg.IsCancelingWizard;
            Close();
        });
        Closing += AddSlaveWizard_Closing;
    }

    void AddSlaveWizard_Closing(object sender, CancelEventArgs e)
    {
        if (_needConfirm)
        {
            if (KMessageBox.Show(this, LAN.ARE_U_SURE_TO_CANCEL_MATCHING, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                // Choosing Cancel in the prompt keeps the window open.
                e.Cancel = true;
                return;
            }
        }
    }
}
