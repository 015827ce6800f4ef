/*
 * Code-behind for the properties panel that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace DiagnosticTool
{
    public partial class PropertiesPanel
    {
        public PropertiesPanel()
        {
            this.InitializeComponent();
        }
    }
}
