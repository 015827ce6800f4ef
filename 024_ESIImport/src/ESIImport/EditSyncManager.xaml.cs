using System;
using System.Windows;
using ESIBase;
using ESIParser;

namespace ESIImport
{
    /// <summary>
    /// Edits a copy of one sync manager's type, start address, control byte, default size and
    /// enable flag; Sm holds the edited sync manager after OK, the one given stays unchanged.
    /// Numbers are read as decimal or #x hex;
    /// unreadable text gives 0.
    /// </summary>
    public partial class EditSyncManager : Window
    {
        public EditSyncManager()
        {
            InitializeComponent();
            SmTypeCombo.ItemsSource = Enum.GetNames(typeof(SmType));
            Loaded += (s, e) => ShowSm();
        }

        public DeviceTypeSm Sm { get; set; }

        private void ShowSm()
        {
            var sm = Sm ?? new DeviceTypeSm();
            SmTypeCombo.SelectedItem = string.IsNullOrEmpty(sm.Sm) ? SmType.Inputs.ToString() : sm.Sm;
            StartAddressText.Text = sm.StartAddress.ToHexString();
            ControlByteText.Text = sm.ControlByte.ToHexString();
            DefaultSizeText.Text = sm.DefaultSize.ToString();
            EnableCheck.IsChecked = sm.Enable != 0;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Sm = new DeviceTypeSm
            {
                Sm = (string)SmTypeCombo.SelectedItem,
                StartAddress = StartAddressText.Text.ReadHexDecValue(),
                ControlByte = ControlByteText.Text.ReadHexDecValue(),
                DefaultSize = DefaultSizeText.Text.ReadHexDecValue(),
                Enable = EnableCheck.IsChecked == true ? 1u : 0u
            };
            DialogResult = true;
        }
    }
}
