/*
 * Shows the modal motion-axis selection dialogue built from the axes and the licensed axis count,
 * returning confirmation together with its Candidates.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SelectAxesForMotionDialogueService : ISelectAxesForMotionDialogueService
    {
        public (bool IsDialogueConfirmed, IEnumerable<AxisSelectionCandidate> Selections) ShowDialogue(IEnumerable<AxisCamp> axes, int licensedAxes)
        {
            SelectAxesForMotionDialogue dlg = new SelectAxesForMotionDialogue(axes, licensedAxes);
            Locator.MainWindow.OwnWindow(dlg);
            // Candidates is read after the dialogue closes and is returned even when the dialogue
            // was not confirmed.
            return (dlg.ShowDialog() == true, dlg.Candidates);
        }
    }
}
