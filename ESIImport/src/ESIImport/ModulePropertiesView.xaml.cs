using System.Windows.Controls;

namespace ESIImport
{
    /// <summary>
    /// A module's display name (ModulePropertiesVM).
    /// </summary>
    public partial class ModulePropertiesView : UserControl
    {
        public ModulePropertiesView()
        {
            InitializeComponent();
        }
    }
}
