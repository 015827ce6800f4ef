/*
 * Binds the page to the shared GeneralSettingsVM from Locator. In the designer no DataContext is
 * set.
 */
using GalaSoft.MvvmLight;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class GeneralSettingsView : UserControl
    {
        public GeneralSettingsView()
        {
            InitializeComponent();
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.GeneralSettingsVM;
            }
        }
    }
}
