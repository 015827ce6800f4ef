using System;
using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Edits the velocity and torque steps of the feedback page's jog buttons (its FeedbackVM).
    /// OK keeps them in the user settings; any other close puts the previous text back.
    /// </summary>
    public partial class IncrementSettings : Window
    {
        private string _velIncrement;
        private string _torIncrement;

        public IncrementSettings()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                _velIncrement = VM?.VelocityIncrementInput;
                _torIncrement = VM?.TorqueIncrementInput;
            };
        }

        private FeedbackVM VM => DataContext as FeedbackVM;

        /// <summary>
        /// Only increments that parse are kept.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (VM.VelocityIncrementInputVal.HasValue && VM.TorqueIncrementInputVal.HasValue)
                DialogResult = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (DialogResult == true)
            {
                App.SettingsManager.Settings.VelIncrement = VM.VelocityIncrementInputVal.Value;
                App.SettingsManager.Settings.TorIncrement = VM.TorqueIncrementInputVal.Value;
            }
            else
            {
                VM.VelocityIncrementInput = _velIncrement;
                VM.TorqueIncrementInput = _torIncrement;
            }
        }
    }
}
