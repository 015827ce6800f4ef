/*
 * Tooltip code-behind that, whenever the control raises Loaded, tells its data context to
 * recompute its counts if that context is an ErrorCounterTooltipVM; any other data context is
 * ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// ErrorCounterTooltip.xaml の相互作用ロジック
    /// </summary>
    public partial class ErrorCounterTooltip : UserControl
    {
        public ErrorCounterTooltip()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                if (DataContext is ErrorCounterTooltipVM vm)
                {
                    vm.Update();
                }
            };
        }
    }
}
