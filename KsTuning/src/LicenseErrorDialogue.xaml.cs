using System.Collections.Generic;
using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Tells which licences the project needs and the target lacks.
    /// </summary>
    public partial class LicenseErrorDialogue : Window
    {
        public LicenseErrorDialogue(IEnumerable<string> licensesMissing, string message)
        {
            InitializeComponent();
            tbMessage.Text = message;
            icLicensesMissing.ItemsSource = licensesMissing;
        }
    }
}
