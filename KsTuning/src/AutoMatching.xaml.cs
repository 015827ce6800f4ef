/*
 * Code-behind for a WPF UserControl whose constructor only loads its XAML-defined content.
 */
namespace KsTuning
{
    using System.Windows.Controls;

    public partial class AutoMatching : UserControl
    {
        public AutoMatching()
        {
            this.InitializeComponent();
        }
    }
}
