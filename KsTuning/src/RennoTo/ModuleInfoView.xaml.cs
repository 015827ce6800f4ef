/*
 * Code-behind for a view whose content comes from its paired markup.
 */
using KsTuning.Controls;
namespace KsTuning.RennoTo
{
    public partial class ModuleInfoView : KUserControl
    {
        public ModuleInfoView()
        {
            // Builds the markup-defined elements; without this call the control stays empty.
            this.InitializeComponent();
        }
    }
}
