/*
 * Closes a type-picker dialog whose DataContext is an IoVarTypeSelectorVM. OK and double-click
 * keep the current selection, while Cancel first sets it to null, so a null SelectedType after
 * closing marks a cancel.
 */
using GalaSoft.MvvmLight.CommandWpf;
using RennoLix.KINGSTAR.TuningCore;
using System.Windows.Input;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for IoVarTypeSelector.xaml
    /// </summary>
    public partial class IoVarTypeSelector
    {
        public IoVarTypeSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if DataContext is not an IoVarTypeSelectorVM when Cancel is clicked.
        /// </summary>
        private IoVarTypeSelectorVM VM => (IoVarTypeSelectorVM)DataContext;

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            VM.SelectedType = null;
            Close();
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
