/*
 * Code-behind for the common filter user control; it only loads the XAML-defined component.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Interaction logic for CommonFilterView.xaml
    /// </summary>
    public partial class CommonFilterView : UserControl
    {
        public CommonFilterView()
        {
            InitializeComponent();
        }
    }
}
