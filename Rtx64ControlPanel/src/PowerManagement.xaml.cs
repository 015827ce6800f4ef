/*
 * Code-behind for a WPF power management page that binds to itself and lets the user turn
 * SpeedStep on or off and override the Windows energy performance bias. At construction it queries
 * CPU features through an interop struct and, if the bias feature is missing or the query throws,
 * disables the bias controls and zeroes the saved slider value. Otherwise the checkbox, the slider
 * and the subsystem value are linked: turning the override on pushes the saved slider value to the
 * subsystem, and turning it off pushes 0xFF. Every change to the subsystem goes through a routed
 * command executed against the bound window, and reads come back from the live subsystem
 * configuration.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows;
using RennoLix.RTX64;
using Utility = RennoLix.RTX64.Utility;
using Rtx64ControlPanel.Properties;

namespace Rtx64ControlPanel
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    /// <summary>
    /// Interaction logic for PowerManagement.xaml
    /// </summary>
    public partial class PowerManagement : INotifyPropertyChanged
    {
        /// <summary>
        /// Written directly, not through the property, on the unsupported paths so that no bias
        /// command is sent to the subsystem.
        /// </summary>
        private bool _useEnergyPerformanceBias;
        /// <summary>
        /// Starts from the persisted setting, which is stored as an int and cast here.
        /// </summary>
        private uint _windowsEnergyPerformanceBiasSliderValue = (uint)Settings.Default.WindowsEnergyPerformanceBiasSliderValue;
        public PowerManagement()
        {
            InitializeComponent();
            DataContext = this;
            try
            {
                Utility.CPU_ID_INFO cpu = new Utility.CPU_ID_INFO();
                // The struct's marshalled size is put in its size field before the native call
                // fills in the rest.
                cpu.size = (uint)Marshal.SizeOf(cpu);
               
                Utility.Utility.GetCpuIdInfo(ref cpu);

                if (!cpu.EnergyPerformanceBias)
                {
                    _useEnergyPerformanceBias = false;
                    OverridePeformance.IsEnabled = false;
                    Settings.Default.WindowsEnergyPerformanceBiasSliderValue = 0;
                    BiasSlider.Value = 0;
                    BiasSlider.IsEnabled = false;
                    PerformanceDock.IsEnabled = false;
                    SliderGridValues.IsEnabled = false;

                }
                else
                {
                    // A subsystem bias of 0xFF means no override is active; any other value turns
                    // the override on through the property setter, which re-sends the saved slider
                    // value.
                    uint bias = RoutedCommands.ConfigSubsystem.WindowsEnergyPerformanceBias;
                    UseEnergyPerformanceBias = bias != 0xFF ? true : false;

                }

            }
            catch (Exception)
            {
                // Any exception while querying the CPU is handled the same way as a CPU without
                // the bias feature.
                _useEnergyPerformanceBias = false;
                OverridePeformance.IsEnabled = false;
                Settings.Default.WindowsEnergyPerformanceBiasSliderValue = 0;
                BiasSlider.Value = 0;
                BiasSlider.IsEnabled = false;
                PerformanceDock.IsEnabled = false;
            }
        }

        /// <summary>
        /// Setter: true sends the saved slider value, for example 6, to the subsystem; false sends
        /// 0xFF, which the constructor reads back as "override off".
        /// </summary>
        public bool UseEnergyPerformanceBias
        {
            get
            {
                
                return _useEnergyPerformanceBias;
            }
            set
            {
                _useEnergyPerformanceBias = value;
                OnPropertyChanged("UseEnergyPerformanceBias");
                if (_useEnergyPerformanceBias)
                {
                    WindowPowerMangementBias = (uint) Settings.Default.WindowsEnergyPerformanceBiasSliderValue;
                }
                else
                {
                    WindowPowerMangementBias = 0xFF;
                }
                OnPropertyChanged("UseEnergyPerformanceBias");
            }
        }

        /// <summary>
        /// Each slider change is saved to Settings; it reaches the subsystem only while the
        /// override is on, and otherwise is kept for the next time the override is switched on.
        /// </summary>
        public uint WindowsEnergyPerformanceBiasSliderValue
        {
            get
            {
                return _windowsEnergyPerformanceBiasSliderValue;
            }
            set
            {
                _windowsEnergyPerformanceBiasSliderValue = value;
                OnPropertyChanged("WindowsEnergyPerformanceBiasSliderValue");
                Settings.Default.WindowsEnergyPerformanceBiasSliderValue = (int) value;
                if (UseEnergyPerformanceBias)
                {
                    WindowPowerMangementBias = value;
                }
                OnPropertyChanged("WindowsEnergyPerformanceBiasSliderValue");
            }
        }

        /// <summary>
        /// The getter reads the subsystem's current value rather than a cached field; the setter
        /// sends the value as a decimal string, so 6 becomes "6".
        /// </summary>
        public uint WindowPowerMangementBias
        {
            get { return RoutedCommands.ConfigSubsystem.WindowsEnergyPerformanceBias; }
            set
            {
                RoutedCommands.WindowsEnergyPerformanceBiasCmd.Execute(string.Format("{0}", value), RoutedCommands.BoundWindow);
                OnPropertyChanged("WindowPowerMangementBias");
            }
        }

        /// <summary>
        /// Registers this page and its help topic, then shows SpeedStep as checked when the
        /// subsystem reports it is not disabled.
        /// </summary>
        void PowerManagementPageLoaded(object sender, RoutedEventArgs e)
        {
            Extensions.SetCurrentPage(this);
            Extensions.SetHelpTopic(this, ((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_power_management).ToString());
            bool checkState = RoutedCommands.ConfigSubsystem.DisableSpeedStep;
            EnbleSpeedStep.IsChecked = !checkState;
            EnableDisableControls();
        }

        public void EnableDisableControls()
        {
            // Queued on the dispatcher, so the panel's enabled state is updated asynchronously
            // from the command's CanExecute result.
            Dispatcher.InvokeAsync(() =>
            {
                PowerManagementStackPanel.IsEnabled = RoutedCommands.EnableSpeedStepCmd.CanExecute(null, this);
            });
        }


        private void EnableSpeedStepChecked(object sender, RoutedEventArgs e)
        {
            // Ignores checkbox changes made before the page has loaded, so initial state changes
            // do not send a command.
            if (!IsLoaded)
            {
                return;
            }
            RoutedCommands.EnableSpeedStepCmd.Execute(@"True", RoutedCommands.BoundWindow);
        }

        private void EnbleSpeedStepUnchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            RoutedCommands.EnableSpeedStepCmd.Execute(@"False", RoutedCommands.BoundWindow);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName lets callers leave out the name, which then defaults to the calling
        /// property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OverridePeformance_OnChecked(object sender, RoutedEventArgs e)
        {
            // The checkbox only forwards its state; the property setter does the work of sending
            // the command.
            UseEnergyPerformanceBias = true;
        }

        private void OverridePeformance_OnUnchecked(object sender, RoutedEventArgs e)
        {
            UseEnergyPerformanceBias = false;
        }

    }
}
