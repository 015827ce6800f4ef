using System.Windows.Controls;

namespace ESIImport
{
    /// <summary>
    /// A module's input and output process data lengths (ModuleProcessDataVM).
    /// </summary>
    public partial class ModuleProcessDataView : UserControl
    {
        public ModuleProcessDataView()
        {
            InitializeComponent();
        }
    }
}
