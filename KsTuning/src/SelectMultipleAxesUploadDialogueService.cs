/*
 * Shows the modal multiple-axis upload selection dialogue for the given axes, returning
 * confirmation and the dialogue's upload Candidates.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SelectMultipleAxesUploadDialogueService : ISelectMultipleAxesUploadDialogueService
    {
        public (bool IsDialogueConfirmed, IEnumerable<AxisUploadCandidate> Selections) ShowDialogue(IEnumerable<AxisCamp> axes)
        {
            SelectMultipleAxesUploadDialogue dlg = new SelectMultipleAxesUploadDialogue(axes);
            Locator.MainWindow.OwnWindow(dlg);
            // Only an explicit true from ShowDialog counts as confirmed; Candidates is returned in
            // every case.
            return (dlg.ShowDialog() == true, dlg.Candidates);
        }
    }
}
