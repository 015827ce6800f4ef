using System.Windows;
using PropertyChanged;

namespace ESIImport
{
    /// <summary>
    /// Asks where devices go when no database is open: the user database (the default) or a new
    /// one.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public partial class AddDeviceDestinationDialog : Window
    {
        public AddDeviceDestinationDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        public bool IsAddingToUserDB { get; set; } = true;

        [DependsOn(nameof(IsAddingToUserDB))]
        public bool IsAddingToNewDB
        {
            get => !IsAddingToUserDB;
            set => IsAddingToUserDB = !value;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
