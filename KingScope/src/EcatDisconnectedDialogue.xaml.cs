using System.Windows;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Tells the user the EtherCAT link is down and recording is disabled.
    /// </summary>
    public partial class EcatDisconnectedDialogue : Window
    {
        public EcatDisconnectedDialogue()
        {
            InitializeComponent();
        }
    }
}
