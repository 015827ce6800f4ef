/*
 * Window that lists errors from sending configuration to one named axis, with a header naming that
 * axis.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace KsTuning {
    /// <summary>
    /// DownloadReportView.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadReportView : Window {
        public ObservableCollection<string> Errors { get; } = new ObservableCollection<string>();

        public DownloadReportView(string axisCustomName) {
            InitializeComponent();
            // Items is emptied first because WPF throws when ItemsSource is set while Items still
            // holds entries.
            errorList.Items.Clear();
            // Errors stays the list's source, so each string added to it later appears as a row.
            errorList.ItemsSource = Errors;
            // Only in the designer do three sample errors fill the list.
            if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic) {
                // sample for debugging:
                Errors.Add(KsLanguage.LAN.ENABLE_HOM_SWITCH_FAILED);
                Errors.Add(KsLanguage.LAN.ENABLE_HOM_SWITCH_FAILED);
                Errors.Add(KsLanguage.LAN.ENABLE_HOM_SWITCH_FAILED);
            }

            tbHeader.Text = string.Format(KsLanguage.LAN.ERRORS_OCCURRED_WHEN_SENDING_TO_AXIS, axisCustomName);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
