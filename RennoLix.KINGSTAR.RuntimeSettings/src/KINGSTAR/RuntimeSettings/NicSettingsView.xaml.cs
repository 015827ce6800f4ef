using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class NicSettingsView : UserControl
    {
        /// <summary>
        /// The adapters are scanned when the page is first shown, and again on a later showing
        /// when the KINGSTAR registry changed meanwhile.
        /// </summary>
        public NicSettingsView()
        {
            InitializeComponent();
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.NicSettingsVM;
                IsVisibleChanged += NicSettingsView_IsVisibleChanged;
            }
        }

        private async void NicSettingsView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                await ((NicSettingsVM)DataContext).ScanSupportedNicsIfNecessary();
            }
        }
    }
}
