namespace ESIImport
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PropertiesView.xaml
    /// </summary>
    public partial class PropertiesView : UserControl
    {
        /// <summary>
        /// Code-behind for a WPF UserControl; its layout and bindings live in the markup file.
        /// </summary>
        public PropertiesView()
        {
            // Builds the visual tree from the markup before the control can be used.
            InitializeComponent();
        }
    }
}
