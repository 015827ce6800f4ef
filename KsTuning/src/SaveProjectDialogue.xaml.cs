/*
 * Code-behind for the save-project dialog, whose data context is expected to be a
 * SaveProjectDialogueVM. OK sets _isOK before closing, and the Closing handler hands that flag to
 * the view model, so any other way of closing counts as a cancel. On load, focus moves to the
 * first focusable element.
 */
namespace KsTuning {
    using System.Windows;
    using System.Windows.Input;

    using Ookii.Dialogs.Wpf;

    public partial class SaveProjectDialogue {
        private bool _isOK;

        public SaveProjectDialogue() {
            this.InitializeComponent();
            Closing += (s, e) => this.VM.OnDialogueClosing(this._isOK);

            Loaded += delegate (object sender, RoutedEventArgs e)
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };
        }

        /// <summary>
        /// Null when the DataContext is not a SaveProjectDialogueVM.
        /// </summary>
        private SaveProjectDialogueVM VM => this.DataContext as SaveProjectDialogueVM;

        private void btnSelectDir_Click(object sender, RoutedEventArgs e) {
            var vistaFolderBrowserDialog = new VistaFolderBrowserDialog();
            if (this.VM.LocationInput != null) {
                vistaFolderBrowserDialog.SelectedPath = this.VM.LocationInput;
            }

            // A null dialog result is treated as false, which leaves the location unchanged.
            if (vistaFolderBrowserDialog.ShowDialog().GetValueOrDefault()) {
                this.VM.LocationInput = vistaFolderBrowserDialog.SelectedPath;
            }
        }

        void btnOK_Click(object sender, RoutedEventArgs e) {
            this._isOK = true;
            this.Close();
        }

        void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
