/*
 * Modal window around ConnectionNotFoundVM. Restart closes it with DialogResult true and keeps the
 * edited counts. Close first restores the counts captured when the view model was built, then
 * closes with DialogResult false.
 */
using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for ConnectionNotFoundView.xaml
    /// </summary>
    public partial class ConnectionNotFoundView : Window
    {
        public ConnectionNotFoundView(ConnectionNotFoundVM VM)
        {
            InitializeComponent();
            this.DataContext = VM;
        }

        private void Restart_btnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is valid only when the window was opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void Close_btnClick(object sender, RoutedEventArgs e)
        {
            ((ConnectionNotFoundVM)this.DataContext).RevertToOriginalValues();
            this.DialogResult = false;
            this.Close();
        }
    }
}
