using System.Windows;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The dialog that adds or edits a channel. The user variables are kept up to date while it is
    /// open.
    /// </summary>
    public partial class ChannelEditor : Window
    {
        public ChannelEditor()
        {
            InitializeComponent();
        }

        private ChannelEditorVM VM => DataContext as ChannelEditorVM;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            VM.UserVariableEditorVM.UpdateVarsContinuously();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            VM.UserVariableEditorVM.StopUpdatingVars();
        }

        private void userVariables_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            VM.UserVariableEditorVM.SelectedUserVariable = e.NewValue as UserVariableInfo;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            VM.OkCommand.Execute(null);
            Close();
        }
    }
}
