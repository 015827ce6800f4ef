using System.Windows.Controls;

namespace ESIImport
{
    /// <summary>
    /// The PDO assignment panel of the PDO tab.
    /// </summary>
    public partial class PDOAssignmentUserControl : UserControl
    {
        public PDOAssignmentUserControl()
        {
            InitializeComponent();
        }
    }
}
