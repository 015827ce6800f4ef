using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESIImport
{
    /// <summary>
    /// Sets which output variables the API may send (SetAvailableEntryVM); removing one is asked
    /// first, as in the input window.
    /// </summary>
    public partial class OutputAvailableEntriesWindow : Window
    {
        public OutputAvailableEntriesWindow()
        {
            InitializeComponent();
        }

        private SetAvailableEntryVM VM => DataContext as SetAvailableEntryVM;

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (VM.Save())
            {
                Close();
            }
        }

        private void CheckBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            if (checkBox.IsChecked == true)
            {
                InputAvailableEntriesWindow.AskBeforeRemovingVariable(e, checkBox);
            }
        }
    }
}
