using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class KsPanelView : UserControl
    {
        public KsPanelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws InvalidCastException if DataContext is not a KsPanelVM.
        /// </summary>
        private KsPanelVM VM => (KsPanelVM)DataContext;

        /// <summary>
        /// async void handler: an exception from the awaited call is raised on the dispatcher.
        /// </summary>
        private async void SwitchButton_Click(object sender, RoutedEventArgs e)
        {
            await VM.SwitchKingstarSystemState(ExeCondition.SkipIfSwitching);
        }

        private async void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            await VM.KsStopper.Disconnect(ExeCondition.SkipIfSwitching);
        }
    }
}
