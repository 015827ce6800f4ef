/*
 * A modal window that offers the IO modules flagged as different for selection. It wraps each one
 * as a candidate with an IsSelected flag. The buttons set all flags together or close the window
 * with a true or false DialogResult. The public Candidates collection keeps each candidate's
 * selection state.
 */
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace KsTuning
{
	public partial class SelectMultipleIoModulesUploadDialogue : Window
	{
		/// <summary>
		/// Only IoModules whose IoUI.IsDiff is set become candidates. When none differ, the grid is
		/// empty, and OK still sets DialogResult to true.
		/// </summary>
		public SelectMultipleIoModulesUploadDialogue(IEnumerable<IoCamp> ioModules)
		{
			InitializeComponent();
			Candidates = new ObservableCollection<IoDownloadUploadCandidate>(
				ioModules.Where(a => a.IoUI.IsDiff).Select(a => new IoDownloadUploadCandidate(a)).ToList());
			// The list shows the same objects held in Candidates, so Select All and Unselect All
			// change what Candidates reports.
			listIoModules.ItemsSource = Candidates;
		}

		public ObservableCollection<IoDownloadUploadCandidate> Candidates { get; }
		
        #region Event handler

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
			// OK returns true whatever number of candidates is selected, including none.
			DialogResult= true;
			Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel returns false but does not reset the candidates' IsSelected values.
            DialogResult = false;
            Close();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (IoDownloadUploadCandidate c in Candidates)
            {
                c.IsSelected = true;
            }
        }

        private void btnUnselectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (IoDownloadUploadCandidate c in Candidates)
            {
                c.IsSelected = false;
            }
        }

        #endregion
    }
}
