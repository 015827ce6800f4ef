/*
 * A tooltip control whose MainMessage property reads and writes the text of tbMainMessage
 * directly, without change notification.
 */
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class PlcCodeTooltip : UserControl
    {
        public PlcCodeTooltip()
        {
            InitializeComponent();
        }

        public string MainMessage
        {
            get => tbMainMessage.Text;
            set => tbMainMessage.Text = value;
        }
    }
}
