/*
 * A modal window whose bindings read RennoToLocator.ScanBusVM, which the constructor sets as its
 * data context; clicking OK simply closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for ScanBusView.xaml
    /// </summary>
    public partial class ScanBusView : Window
    {
        public ScanBusView()
        {
            InitializeComponent();
            this.DataContext = RennoToLocator.ScanBusVM;
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
