/*
 * Binds a checkbox to the view model's IsEditable in both directions and asks the user to confirm
 * before editing is switched on. It follows property changes of whatever DataContext is set, and
 * uses _isUpdateFromVM to tell checkbox updates made from the model apart from user clicks.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ESIImport
{
    public partial class EntriesView : UserControl
    {
        public EntriesView()
        {
            InitializeComponent();

            // The checkbox is set from the new view model with the flag raised, so the Checked
            // handler does not show the confirmation for a value that came from the model.
            DataContextChanged += (s, e) =>
            {
                if (VM != null)
                {
                    _isUpdateFromVM = true;
                    editableCheckBox.IsChecked = VM.IsEditable;
                    _isUpdateFromVM = false;
                }

                if (e.OldValue is INotifyPropertyChanged oldVm)
                {
                    oldVm.PropertyChanged -= VM_PropertyChanged;
                }

                if (e.NewValue is INotifyPropertyChanged newVm)
                {
                    newVm.PropertyChanged += VM_PropertyChanged;
                }
            };
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EntriesViewVM.IsEditable))
            {
                _isUpdateFromVM = true;
                editableCheckBox.IsChecked = VM.IsEditable;
                _isUpdateFromVM = false;
            }
        }

        private EntriesViewVM VM => (EntriesViewVM)DataContext;

        private void EditableCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_isUpdateFromVM)
            {
                return;
            }
            if (!ConfirmCorrection())
            {
                // The checkbox is unticked asynchronously, after the current Checked event has
                // finished, rather than from inside its own handler.
                Application.Current.Dispatcher.InvokeAsync(() => editableCheckBox.IsChecked = false);
                return;
            }

            VM.IsEditable = true;
        }

        private static bool ConfirmCorrection()
        {
            var dialogResult = MessageBox.Show(KsLanguage.LAN.CONFIRM_CORRECT_PDO_ENTRIES, KsLanguage.LAN.WARNING, MessageBoxButton.YesNo);
            return dialogResult == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Turning editing off needs no confirmation.
        /// </summary>
        private void EditableCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            VM.IsEditable = false;
        }

        private bool _isUpdateFromVM;
    }
}
