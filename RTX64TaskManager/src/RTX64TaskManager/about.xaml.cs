using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
// ReSharper disable ExplicitCallerInfoArgument

namespace RTX64TaskManager
{
    /// <summary>
    /// Interaction logic for about.xaml
    /// </summary>
    public partial class About : INotifyPropertyChanged
    {

        public string ProductName => "RTX64 4.5";
        public string BuildName => "7468";
        public string CopyRightName => "Copyright © 2010-2026 RennoLix, Inc.";

        public About()
        {
            InitializeComponent();
            // Makes this object the binding source for the XAML.
            DataContext = this;
        }

        // ReSharper disable once EventNeverSubscribedTo.Global
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
