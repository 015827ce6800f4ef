/*
 * Code-behind for a user control that takes the shared device panel view model as its data context
 * outside the designer. It also exposes a bindable flag, true by default, for showing the
 * control-mode combo box. When the user clicks a radio button that is not yet checked while the
 * selected axis is running, it asks for confirmation. On OK it writes true through that radio
 * button's IsChecked binding path on the view model.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning.View
{
    /// <summary>
    /// DevicePanel.xaml 的交互逻辑
    /// </summary>
    public partial class DevicePanel : UserControl
    {
        public static readonly DependencyProperty IsControlModeComboVisibleProperty =
            DependencyProperty.Register("IsControlModeComboVisible", typeof(bool), typeof(DevicePanel), new FrameworkPropertyMetadata(true));
        public bool IsControlModeComboVisible
        {
            get { return (bool)GetValue(IsControlModeComboVisibleProperty); }
            set { SetValue(IsControlModeComboVisibleProperty, value); }
        }
        public DevicePanel()
        {
            InitializeComponent();
            // In the designer the locator is skipped, so the control has no view model there.
            if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic) return;
            this.DataContext = Locator.DevicePanelVM;
        }

        public DevicePanelVM VM { get { return this.DataContext as DevicePanelVM; } }
        private void RadioButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            // IsChecked != true covers both false and null; an already checked button, no selected
            // axis or an idle axis skips the prompt.
            if (rb.IsChecked != true && VM.Slaves.SelectedAxis != null && VM.Slaves.SelectedAxis.Axis.IsRunning) //正在运动
            {
                if (KMessageBox.Show(Locator.MainWindow, LAN.STOP_AXIS_AND_CONTINUE, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // This requires IsChecked to be data-bound; the binding's path string,
                    // possibly nested, is then set to true on the view model itself.
                    string path = System.Windows.Data.BindingOperations.GetBindingExpression(rb, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).ParentBinding.Path.Path;
                    PropertyExtension.SetNestedPropertyValue(VM, path, true);
                }
            }
        }
    }
}
