/*
 * Code-behind for a feedback settings view. Two buttons open modal dialogs owned by the main
 * window, one given a new view model built from FeedbackVM.FeedbackUI. The numerator and
 * denominator text boxes store their text on focus and, on leaving, show a long toast if it
 * changed while a non-prohibited module is selected.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Windows.Controls;
using System.Windows.Input;

namespace KsTuning
{
    public partial class FeedbackView
    {
        /// <summary>
        /// Holds the numerator text from when its box last got focus, so LostFocus can tell an edit
        /// from a plain focus pass.
        /// </summary>
        private string _originalNumerator;
        private string _originalDenominator;

        public FeedbackView()
        {
            InitializeComponent();
        }

        private void btnExtraEncoder_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var wnd = new ExtraEncoderSettings();
            Locator.MainWindow.OwnWindow(wnd);
            var vm = DataContext as FeedbackVM;
            wnd.DataContext = new ExtraEncoderSettingsVM(vm.FeedbackUI);
            wnd.ShowDialog();
        }

        private void btnEditIncrease_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var wnd = new IncrementSettings();
            Locator.MainWindow.OwnWindow(wnd);
            // The dialog shares this view's DataContext, so its edits act on the same view model
            // directly.
            wnd.DataContext = DataContext;
            wnd.ShowDialog();
        }

        private void tbNumerator_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            _originalNumerator = tbNumerator.Text;
        }
        private void tbDenominator_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            _originalDenominator = tbDenominator.Text;
        }

        private void tbNumerator_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // For example, "4" changed to "8" shows the toast, while "4" left as "4" shows
            // nothing.
            if (tbNumerator.Text != _originalNumerator && Locator.Modules.IsNonProhibitedModuleSelected)
                Locator.ToastMessageShower.ShowToastMessage(KsLanguage.LAN.UPDATE_SETTINGS_BY_ENCODER, MessageDuration.Long);
        }

        private void tbDenominator_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (tbDenominator.Text != _originalDenominator && Locator.Modules.IsNonProhibitedModuleSelected)
                Locator.ToastMessageShower.ShowToastMessage(KsLanguage.LAN.UPDATE_SETTINGS_BY_ENCODER, MessageDuration.Long);
        }

        private void cbxEnableUnit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Unlike the text boxes, this shows the toast on every click, with no change or module
            // check.
            Locator.ToastMessageShower.ShowToastMessage(KsLanguage.LAN.UPDATE_SETTINGS_BY_ENCODER, MessageDuration.Long);
        }
    }
}
