/*
 * Dialog for editing velocity and torque increments on a FeedbackVM data context. The text inputs
 * are saved when the data context is set. On close after OK, the parsed values go to the
 * application settings, and any other close puts the saved texts back, discarding the dialog's
 * edits.
 */
using System;
using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// IncrementSettings.xaml 的交互逻辑
    /// </summary>
    public partial class IncrementSettings : Window
    {
        string velIncrement;
        string torIncrement;
        public IncrementSettings()
        {
            InitializeComponent();
            this.DataContextChanged += IncrementSettings_DataContextChanged;
        }
        /// <summary>
        /// The saved copy is taken on each data context change, so the data context must be set
        /// before the user edits anything.
        /// </summary>
        void IncrementSettings_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            velIncrement = VM.VelocityIncrementInput;
            torIncrement = VM.TorqueIncrementInput;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        FeedbackVM VM { get { return this.DataContext as FeedbackVM; } }
        private void Window_Closed(object sender, EventArgs e)
        {
            // DialogResult is true only after OK; closing any other way leaves it not true and
            // takes the restore branch.
            if (DialogResult == true)
            {
                App.SettingsManager.Settings.VelIncrement = VM.VelocityIncrementInputVal.Value;
                App.SettingsManager.Settings.TorIncrement = VM.TorqueIncrementInputVal.Value;
            }
            else
            {
                VM.VelocityIncrementInput = velIncrement;
                VM.TorqueIncrementInput = torIncrement;
            }
        }
    }
}
