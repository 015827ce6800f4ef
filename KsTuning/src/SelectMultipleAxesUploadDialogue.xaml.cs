/*
 * Dialog for choosing which axes to upload. It keeps only the axes that pass IsForUploadDownload,
 * wraps each in an AxisUploadCandidate and lists them. The select-all and unselect-all buttons set
 * IsSelected on every candidate, and OK or Cancel sets DialogResult.
 */
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace KsTuning {
    /// <summary>
    /// SelectMultipleAxesUploadDialogue.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMultipleAxesUploadDialogue : Window {
        public SelectMultipleAxesUploadDialogue(IEnumerable<AxisCamp> axes) {
            InitializeComponent();
            // ToList runs the filter once here, so later changes to the passed axes do not change
            // Candidates.
            Candidates = new ObservableCollection<AxisUploadCandidate>(
                    axes.Where(IsForUploadDownload)
                    .Select(a => new AxisUploadCandidate(a))
                    .ToList()
                );
            listAxes.ItemsSource = Candidates;
        }

        /// <summary>
        /// True only when AxisUI.IsDiff is true and AxisConfig.AxisModeConfigActualDiff is false.
        /// </summary>
        public static bool IsForUploadDownload(AxisCamp axis) {
            return axis.AxisUI.IsDiff && !axis.AxisConfig.AxisModeConfigActualDiff;
        }

        public ObservableCollection<AxisUploadCandidate> Candidates { get; }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e) {
            foreach (var c in Candidates)
                c.IsSelected = true;
        }

        private void btnUnselectAll_Click(object sender, RoutedEventArgs e) {
            foreach (var c in Candidates)
                c.IsSelected = false;
        }
    }
}
