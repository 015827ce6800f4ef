using System.ComponentModel;
using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Asks whether a new offline axis is a motion axis (and its resolution); its view model is
    /// AxisModeSelectDialogVM. The window closes once OK was executed (IsOK).
    /// </summary>
    public partial class AxisModeSelectDialog : Window
    {
        public AxisModeSelectDialog()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (e.OldValue is AxisModeSelectDialogVM oldVM)
                    oldVM.PropertyChanged -= VM_PropertyChanged;
                if (e.NewValue is AxisModeSelectDialogVM newVM)
                {
                    newVM.PropertyChanged += VM_PropertyChanged;
                    rdoOffline.IsChecked = !newVM.IsMotionModeSelected;
                }
            };
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AxisModeSelectDialogVM.IsOK) && ((AxisModeSelectDialogVM)sender).IsOK)
                DialogResult = true;
        }
    }
}
