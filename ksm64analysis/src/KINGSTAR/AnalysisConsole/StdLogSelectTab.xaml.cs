/*
 * Code-behind for the standard log selection tab; it only loads the content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// StdLogSelectTab.xaml の相互作用ロジック
    /// </summary>
    public partial class StdLogSelectTab : UserControl
    {
        public StdLogSelectTab()
        {
            InitializeComponent();
        }
    }
}
