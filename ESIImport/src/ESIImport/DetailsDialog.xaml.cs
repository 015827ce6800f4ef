using System.Windows;

namespace ESIImport
{
    /// <summary>
    /// Shows the identity of a device or module (DetailsDialogVM).
    /// </summary>
    public partial class DetailsDialog : Window
    {
        public DetailsDialog()
        {
            InitializeComponent();
        }
    }
}
