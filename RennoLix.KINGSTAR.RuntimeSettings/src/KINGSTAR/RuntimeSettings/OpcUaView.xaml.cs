using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class OpcUaView : UserControl
    {
        public OpcUaView()
        {
            InitializeComponent();
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.OpcUaVM;
            }
        }

        /// <summary>
        /// The button's Tag names the role whose password box is stored; the box is emptied after.
        /// </summary>
        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            var role = (string)((Button)sender).Tag;
            var passwordBox = role == OpcUaVM.ROLE_FULL ? pbFull : role == OpcUaVM.ROLE_API ? pbApi : pbHmi;
            ((OpcUaVM)DataContext).SetPassword(role, passwordBox.Password);
            passwordBox.Clear();
        }
    }
}
