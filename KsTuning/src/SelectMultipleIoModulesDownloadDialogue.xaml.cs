/*
 * Dialog that lists I/O modules whose UI reports a difference and lets the user tick the ones to
 * download. Select all and unselect all set the flag on every candidate. OK and Cancel set the
 * dialog result, and Candidates stays public so the choices can be read afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for SelectMultipleIoModulesDownloadDialogue.xaml
    /// </summary>
    public partial class SelectMultipleIoModulesDownloadDialogue : Window
    {
        /// <summary>
        /// Only IoModules whose IoUI.IsDiff is true become candidates. If none differ the grid is empty,
        /// and OK still returns true.
        /// </summary>
        public SelectMultipleIoModulesDownloadDialogue(IEnumerable<IoCamp> ioModules)
        {
            InitializeComponent();
            // ToList takes the filtered snapshot once; later changes to IsDiff do not add or
            // remove rows.
            Candidates = new ObservableCollection<IoDownloadUploadCandidate>(
                ioModules
                .Where(a => a.IoUI.IsDiff == true)
                .Select(a => new IoDownloadUploadCandidate(a)).ToList());
            // The grid shows this same collection, so the IsSelected values edited in the UI are
            // the ones read through Candidates.
            this.listIoModules.ItemsSource = this.Candidates;
        }

        public ObservableCollection<IoDownloadUploadCandidate> Candidates { get; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var items in this.Candidates)
            {
                items.IsSelected = true;
            }
        }

        private void btnUnselectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var items in this.Candidates)
            {
                items.IsSelected = false;
            }
        }
    }
}
