using System.Windows.Controls;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for StartMatchingView.xaml
    /// </summary>
    public partial class StartMatchingView : UserControl
    {
        /// <summary>
        /// Only loads the XAML. No logic lives here.
        /// </summary>
        public StartMatchingView()
        {
            InitializeComponent();
        }
    }
}
