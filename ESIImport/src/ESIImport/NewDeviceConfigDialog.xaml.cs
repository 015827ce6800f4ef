using System.Windows;

namespace ESIImport
{
    /// <summary>
    /// Shown after devices are added from ESI files, pointing to their settings.
    /// </summary>
    public partial class NewDeviceConfigDialog : Window
    {
        public NewDeviceConfigDialog()
        {
            InitializeComponent();
        }
    }
}
