using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Asks to disable the axis so that its control mode can be switched; the caller sets the
    /// explanation (tbChangeControlMode). True when the user agrees.
    /// </summary>
    public partial class DisableAndSetControlModeDialogue : Window
    {
        public DisableAndSetControlModeDialogue()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
