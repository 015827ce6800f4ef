/*
 * Backs a dialog whose data context is expected to be a SetAvailableEntryVM. OK closes the window
 * only when that model's Save succeeds, and Cancel closes it without saving. Clicking a checked
 * checkbox first asks for confirmation, and on No the click is swallowed so the box stays checked.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESIImport
{
    #region Interaction logic for InputAvailableEntriesWindow.xaml
    /// <summary>
    /// Interaction logic for InputAvailableEntriesWindow.xaml
    /// </summary>
    #endregion
    public partial class InputAvailableEntriesWindow : Window
    {
        public InputAvailableEntriesWindow()
        {
            InitializeComponent();
        }

        SetAvailableEntryVM VM
        {
            // Returns null when the DataContext is not a SetAvailableEntryVM.
            get { return DataContext as SetAvailableEntryVM; }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // When Save returns false, the window stays open with its entries intact.
            if (VM.Save())
            {
                Close();
            }
        }
        /// <summary>
        /// Preview fires before the checkbox toggles itself, so handling the event here can stop
        /// that toggle. Unchecked boxes are not intercepted and check normally.
        /// </summary>
        private void CheckBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CheckBox _CheckBox = (CheckBox)sender;

            if (_CheckBox.IsChecked == true)
            {
                AskBeforeRemovingVariable(e, _CheckBox);
            }
        }

        public static void AskBeforeRemovingVariable(MouseButtonEventArgs e, CheckBox checkbox)
        {
            if (KMessageBox.Show(DefaultKMessageBoxService.GetActiveWindow, LAN.REMOVE_VAR_WARNING, MessageBoxButton.YesNo, true) != MessageBoxResult.Yes)
            {
                // Marking the preview handled keeps the checkbox from processing the click, so it
                // stays checked.
                e.Handled = true;
                return;
            }

            // The box is cleared here directly after Yes, and the click is marked handled so it
            // does not toggle the box back.
            checkbox.IsChecked = false;
            e.Handled = true;
        }
    }
}
