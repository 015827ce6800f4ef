/*
 * Code-behind for the trace log selection tab; it only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// TraceLogSelectTab.xaml の相互作用ロジック
    /// </summary>
    public partial class TraceLogSelectTab : UserControl
    {
        public TraceLogSelectTab()
        {
            InitializeComponent();
        }
    }
}
