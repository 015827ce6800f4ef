/*
 * Code-behind of the add-runtime window; it only loads its XAML content.
 */
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class AddRuntimeDialogue : Window
    {
        public AddRuntimeDialogue()
        {
            InitializeComponent();
        }
    }
}
