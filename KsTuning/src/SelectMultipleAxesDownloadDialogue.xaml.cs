/*
 * Lets the user tick several axes for download. Only axes that pass the upload dialog's
 * IsForUploadDownload filter are offered, each wrapped in a selection candidate. The caller reads
 * each candidate's IsSelected from Candidates after ShowDialog returns true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace KsTuning
{
	/// <summary>
	/// Interaction logic for SelectMultipleAxesDownloadDialogue.xaml
	/// </summary>
	public partial class SelectMultipleAxesDownloadDialogue : Window
	{
		public SelectMultipleAxesDownloadDialogue(IEnumerable<RennoLix.KINGSTAR.TuningCore.AxisCamp> axes)
		{
			InitializeComponent();

			// Materialised once at construction, so later changes to the source sequence do not
			// show up in the list.
			Candidates = new System.Collections.ObjectModel.ObservableCollection<RennoLix.KINGSTAR.TuningCore.AxisSelectionCandidate>(
				axes.Where(SelectMultipleAxesUploadDialogue.IsForUploadDownload)
					.Select(a => new RennoLix.KINGSTAR.TuningCore.AxisSelectionCandidate(a))
					.ToList());

			listAxes.ItemsSource = Candidates;
		}

		public System.Collections.ObjectModel.ObservableCollection<RennoLix.KINGSTAR.TuningCore.AxisSelectionCandidate> Candidates { get; }

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		/// <summary>
		/// The select-all and unselect-all handlers change only IsSelected on the existing
		/// candidates and leave the collection unchanged.
		/// </summary>
		private void btnSelectAll_Click(object sender, RoutedEventArgs e)
		{
			foreach (var candidate in Candidates)
			{
				candidate.IsSelected = true;
			}
		}

		private void btnUnselectAll_Click(object sender, RoutedEventArgs e)
		{
			foreach (var candidate in Candidates)
			{
				candidate.IsSelected = false;
			}
		}
	}
}
