using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// What each button of a KMessageBox does, one line per button.
    /// </summary>
    public partial class DialogueOptionsDesc : UserControl
    {
        public DialogueOptionsDesc()
        {
            InitializeComponent();
        }
    }
}
