/*
 * Code-behind for an axis tuning control bound to a TuningVM. It exposes an IsSettingsVisible
 * flag, which defaults to true. It stops expanders from opening while the axis is running or a
 * step, curve or constant-speed run is active. It also asks the user to confirm before resetting
 * all PID parameters.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RennoLix.KINGSTAR.AppCore;
using KScope;
using KsLanguage;
using KsTuning.Controls;
using KsTuning.ViewModel;

namespace KsTuning.View
{
    public partial class AxisTuning : KUserControl
    {
        public AxisTuning()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Identifies the <see cref="P:KsTuning.View.AxisTuning.IsSettingsVisible"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="P:KsTuning.View.AxisTuning.IsSettingsVisible"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty IsSettingsVisibleProperty = DependencyProperty.Register(
            "IsSettingsVisible", typeof (bool), typeof (AxisTuning),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        private TuningVM VM => this.DataContext as TuningVM;

        public bool IsSettingsVisible
        {
            get => (bool) GetValue(IsSettingsVisibleProperty);
            set => SetValue(IsSettingsVisibleProperty, value);
        }

        /// <summary>
        /// Marking the preview event handled before the Expander sees the click cancels the toggle.
        /// An expander that is already open is not blocked, so it can still be collapsed during a
        /// run.
        /// </summary>
        private void Expander_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.VM.Axis.IsRunning ||
                this.VM.IsStepping               ||
                this.VM.IsRunningCurve           ||
                this.VM.IsRunningConstantSpeed
            )
            {
                // 운전중일 때, JogSetting/MyActions이 Expand 되는 것을 Block한다.
                if (((Expander) sender).IsExpanded == false)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// ResetAllPidParams runs only when the user answers OK; Cancel or closing the box leaves
        /// the parameters unchanged.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (KMessageBox.Show(Locator.MainWindow,
                    KsLanguage.LAN.RESET_ALL_PID_PARAMS_QUESTION,
                    MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                VM.ResetAllPidParams();
            }
        }
    }
}
