using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class PlcPanelView : UserControl
    {
        public PlcPanelView()
        {
            InitializeComponent();
        }

        private PlcPanelVM VM => (PlcPanelVM)DataContext;

        private async void SwitchButton_Click(object sender, RoutedEventArgs e)
        {
            await VM.SwitchPlcState(ExeCondition.SkipIfSwitching);
        }

        /// <summary>
        /// Starts the PLC's OPC UA server when it is not running and kills it when it is.
        /// </summary>
        private async void OpcUaButton_Click(object sender, RoutedEventArgs e)
        {
            if (VM.PlcOpcUA.IsStarted) await VM.PlcOpcUA.StopOpcUA(ExeCondition.SkipIfSwitching);
            else await VM.PlcOpcUA.StartOpcUA(ExeCondition.SkipIfSwitching);
        }
    }
}
