/*
 * Binds the language page to the shared MainWindowVM from Locator. In the designer no DataContext
 * is set.
 */
using GalaSoft.MvvmLight;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class LanguageView : UserControl
    {
        public LanguageView()
        {
            InitializeComponent();
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.MainWindowVM;
            }
        }
    }
}
