/*
 * Shows one axis entry whose DataContext is an AxisCamp. It switches between an index and an alias
 * text block to follow the shared IDevicesDisplay setting, and it builds a tooltip summary each
 * time the tooltip appears. Its click handlers pass the user's actions to commands on the
 * HardwareListVM that Locator supplies.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for AxisNode.xaml
    /// </summary>
    public partial class AxisNode : UserControl
    {
        /// <summary>
        /// Backing store for AxisSummary; it stays null until the tooltip is first shown.
        /// </summary>
        public static readonly DependencyProperty AxisSummaryProperty = DependencyProperty.Register("AxisSummary", typeof(string), typeof(AxisNode), new PropertyMetadata(null));

        public AxisNode()
        {
            InitializeComponent();

            var deviceDisplay = CompositionRoot.Ioc.GetInstance<IDevicesDisplay>();
            // The current setting is applied once before subscribing, so the control is right even
            // if the setting never changes afterward.
            ShowDevicesByAlias(deviceDisplay);
            deviceDisplay.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IDevicesDisplay.ShowDevicesByAlias))
                {
                    ShowDevicesByAlias(deviceDisplay);
                }
            };
        }

        private void ShowDevicesByAlias(IDevicesDisplay deviceDisplay)
        {
            // Exactly one of the two text blocks is visible: the alias when ShowDevicesByAlias is
            // true, the index otherwise.
            tbIndex.Visibility = deviceDisplay.ShowDevicesByAlias ? Visibility.Collapsed : Visibility.Visible;
            tbAlias.Visibility = deviceDisplay.ShowDevicesByAlias ? Visibility.Visible : Visibility.Collapsed;
        }

        public HardwareListVM ListVM
        {
            get { return Locator.HardwareListVM; }
        }

        public AxisCamp VM
        {
            get { return DataContext as AxisCamp; }
        }

        public string AxisSummary
        {
            get { return (string)GetValue(AxisSummaryProperty); }
            set { SetValue(AxisSummaryProperty, value); }
        }

        private void DeviceDetailsTooltip_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The summary is rebuilt only when the tooltip becomes visible, so it reflects the
            // slave state, power and running status at that moment.
            if (((FrameworkElement)sender).IsVisible)
            {
                AxisSummary = ModuleSummaryGetter.GetAxisSummary(VM.Axis, VM.Axis.SlaveState, VM.Axis.PowerOn, VM.Axis.IsRunning);
            }
        }

        private void Devices_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListVM.SwitchToDevicesFunction();
        }

        /// <summary>
        /// Each command gets a null parameter, so HardwareListVM alone decides which axis it acts
        /// on.
        /// </summary>
        private void DeleteAxis_Click(object sender, RoutedEventArgs e)
        {
            ListVM.DeleteAxisCommand.Execute(null);
        }

        private void ConfigureAxis_Click(object sender, RoutedEventArgs e)
        {
            ListVM.ConfigureAxisCommand.Execute(null);
        }

        private void TestAxis_Click(object sender, RoutedEventArgs e)
        {
            ListVM.TestAxisCommand.Execute(null);
        }

        private void TuneAxis_Click(object sender, RoutedEventArgs e)
        {
            ListVM.TuneAxisCommand.Execute(null);
        }
    }
}
