/*
 * Code-behind for the text filter user control; it only loads the XAML-defined component.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Interaction logic for TextFilterView.xaml
    /// </summary>
    public partial class TextFilterView : UserControl
    {
        public TextFilterView()
        {
            InitializeComponent();
        }
    }
}
