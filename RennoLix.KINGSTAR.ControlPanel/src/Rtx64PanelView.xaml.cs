using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class Rtx64PanelView : UserControl
    {
        public Rtx64PanelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// async void handler: an exception from the switch is raised on the dispatcher.
        /// </summary>
        private async void SwitchButton_Click(object sender, RoutedEventArgs e)
        {
            await ((Rtx64PanelVM)DataContext).SwitchRealTimeSystemState(ExeCondition.SkipIfSwitching);
        }
    }
}
