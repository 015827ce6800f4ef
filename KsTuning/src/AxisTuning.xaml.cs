/*
 * Code-behind for an axis tuning view that exposes a bindable IsSettingsVisible flag, true by
 * default, and passes two UI events to the AxisTuningVM taken from DataContext. One event stops an
 * expander from opening while the scope view model is logging. The other asks for confirmation
 * before resetting all PID parameters.
 */
using KsTuning.Controls;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace KsTuning
{
    /// <summary>
    /// AxisTuning.xaml 的交互逻辑
    /// </summary>
    public partial class AxisTuning : KUserControl
    {
        public static readonly DependencyProperty IsSettingsVisibleProperty =
            DependencyProperty.Register("IsSettingsVisible", typeof(bool), typeof(AxisTuning), new FrameworkPropertyMetadata(true));

        public AxisTuning()
        {
            InitializeComponent();
        }

        private AxisTuningVM VM { get => DataContext as AxisTuningVM; }

        public bool IsSettingsVisible
        {
            get => (bool)GetValue(IsSettingsVisibleProperty);
            set => SetValue(IsSettingsVisibleProperty, value);
        }

        private void Expander_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 记录中时，禁止展开
            if (VM.ScopeVM.IsLogging && !((Expander)sender).IsExpanded)
            {
                // Handling the preview event keeps the click from reaching a collapsed expander,
                // so it stays shut, while an already expanded one can still be collapsed.
                e.Handled = true;
            }
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (KMessageBox.Show(Locator.MainWindow, LAN.RESET_ALL_PID_PARAMS_QUESTION, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Runs only on OK, so Cancel leaves every parameter unchanged.
                VM.ResetAllPidParams();
            }
        }
    }
}
