using System;
using System.Windows;
using KsTuning.ViewModel;

namespace KsTuning
{
    /// <summary>
    /// Picks the device and bit of a digital input (a limit or home switch); its view model is
    /// SelectDigitalInputVM. True when the user confirms.
    /// </summary>
    public partial class SelectDigitalInput : Window
    {
        public SelectDigitalInput()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// The view model reads the input's value until the window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (DataContext is SelectDigitalInputVM vm)
                vm.StopUpdatingCurrentValue = true;
        }
    }
}
