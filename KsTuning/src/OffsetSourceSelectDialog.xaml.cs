using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Lets the user pick which position offsets win when the offsets file and the project differ.
    /// </summary>
    public partial class OffsetSourceSelectDialog : Window
    {
        public enum OffsetSourceResult
        {
            UseFileData,
            UseProjectData,
        }

        public OffsetSourceSelectDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The choice; read it after ShowDialog returned true.
        /// </summary>
        public OffsetSourceResult SelectedOption =>
            rdoUseFileData.IsChecked == true ? OffsetSourceResult.UseFileData : OffsetSourceResult.UseProjectData;

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
