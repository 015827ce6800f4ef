/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class PlcCodeView : UserControl
    {
        public PlcCodeView()
        {
            InitializeComponent();
        }
    }
}
