/*
 * Shows the modal multiple-axis download selection dialogue for the given axes and returns
 * confirmation together with the dialogue's Candidates.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SelectMultipleAxesDownloadDialogueService : ISelectMultipleAxesDownloadDialogueService
    {
        public (bool IsDialogueConfirmed, IEnumerable<AxisSelectionCandidate> Selections) ShowDialogue(IEnumerable<AxisCamp> axes)
        {
            SelectMultipleAxesDownloadDialogue dlg = new SelectMultipleAxesDownloadDialogue(axes);
            Locator.MainWindow.OwnWindow(dlg);
            // Candidates is returned whether or not the user confirmed, so callers should check
            // the flag first.
            return (dlg.ShowDialog() == true, dlg.Candidates);
        }
    }
}
