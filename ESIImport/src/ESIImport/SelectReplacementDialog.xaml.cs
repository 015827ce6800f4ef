using System.Windows;

namespace ESIImport
{
    /// <summary>
    /// Lets the user pick which imported devices and modules replace those already in the database
    /// (SelectReplacementDialogVM); the choices stay in the replacements when it closes.
    /// </summary>
    public partial class SelectReplacementDialog : Window
    {
        public SelectReplacementDialog()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
