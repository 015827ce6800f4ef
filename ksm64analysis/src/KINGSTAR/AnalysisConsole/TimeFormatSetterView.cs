using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Interaction logic for TimeFormatSetterView.xaml
    /// </summary>
    public partial class TimeFormatSetterView
    {
        #region Constructor
        /// <summary>
        /// Instantiates a new instance of this class
        /// </summary>
        public TimeFormatSetterView()
        {
            // Loads the XAML content; the elements exist only after this call.
            InitializeComponent();
        }
        #endregion
    }
}
