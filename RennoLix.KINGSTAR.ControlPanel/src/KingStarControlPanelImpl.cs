/*
 * Service endpoint, with exception details sent in faults, that lets another caller ask this
 * process to show its main window; it acts only when no window is set.
 */
using System.ServiceModel;
using System.ServiceProcess;
using log4net;
using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class KingStarControlPanelImpl : IKingStarControlPanel
    {
        public void ShowWindow()
        {
            if (System.Windows.Application.Current.MainWindow == null)
            {
                System.Windows.Application.Current.MainWindow = new MainWindow();
                System.Windows.Application.Current.MainWindow.Show();
            }
        }
    }
}
