/*
 * Code-behind for the startup settings view; outside the designer it binds to the shared StartupVM
 * from Locator.
 */
using GalaSoft.MvvmLight;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class StartupView : UserControl
    {
        public StartupView()
        {
            InitializeComponent();
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.StartupVM;
            }
        }
    }
}
