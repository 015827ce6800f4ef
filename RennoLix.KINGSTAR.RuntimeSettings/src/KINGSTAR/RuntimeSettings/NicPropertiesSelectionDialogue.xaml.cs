using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class NicPropertiesSelectionDialogue : Window
    {
        public NicPropertiesSelectionDialogue()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modally shown window and makes ShowDialog return
            // true.
            DialogResult = true;
        }
    }
}
