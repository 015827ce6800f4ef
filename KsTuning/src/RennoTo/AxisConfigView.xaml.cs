/*
 * Code-behind for the axis view. Its DataContext is the axis at the index parsed from the static
 * LogicLabControlBase.ElementPath when the view is constructed.
 */
using System.Windows.Controls;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for AxisConfigView.xaml
    /// </summary>
    public partial class AxisConfigView : UserControl
    {
        public AxisConfigView()
        {
            this.InitializeComponent();
            this.DataContext = Locator.Modules.Axes[ElementPath.GetItemModelIndex(LogicLabControlBase.ElementPath)];
        }
    }
}
