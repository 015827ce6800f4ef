using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for DebugWindow.xaml
    /// </summary>
    public partial class DebugWindow : Window
    {
        /// <summary>
        /// Empty window; it has no content of its own.
        /// </summary>
        public DebugWindow()
        {
            InitializeComponent();
        }
    }
}
