/*
 * Code-behind for a WPF user control; its constructor only loads the visual tree defined in the
 * control's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Interaction logic for CollapsedBar.xaml
    /// </summary>
    public partial class CollapsedBar : UserControl
    {
        public CollapsedBar()
        {
            InitializeComponent();
        }
    }
}
