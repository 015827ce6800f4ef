/*
 * Window code-behind that loads its XAML layout and closes itself from either the OK or the Cancel
 * button, setting no dialog result in either case.
 */
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for AddIODialogue.xaml
    /// </summary>
    public partial class AddIODialogue : Window
    {
        public AddIODialogue()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
