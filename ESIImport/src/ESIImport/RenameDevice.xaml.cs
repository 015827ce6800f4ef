using System.Windows;
using PropertyChanged;

namespace ESIImport
{
    /// <summary>
    /// Asks for a new name of a device or module; DeviceName holds the name shown first and, after
    /// OK, the one entered.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public partial class RenameDevice : Window
    {
        public RenameDevice()
        {
            InitializeComponent();
            DataContext = this;
            Loaded += (s, e) =>
            {
                NameTextBox.Focus();
                NameTextBox.SelectAll();
            };
        }

        public string DeviceName { get; set; }

        /// <summary>
        /// An empty name is not accepted.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(DeviceName))
                return;
            DialogResult = true;
        }
    }
}
