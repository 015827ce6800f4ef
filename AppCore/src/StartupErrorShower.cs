/*
 * Shows the given message in a plain Windows Forms message box.
 */
using System.Windows;
using System.Windows.Forms;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class StartupErrorShower
    {
        public static void ShowMessageDuringStartup(string message)
        {
            System.Windows.Forms.MessageBox.Show(message);
        }
    }
}
