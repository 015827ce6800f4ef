/*
 * Dialogue for choosing axes for motion within a licensed axis count; it returns whether it was
 * confirmed along with the selections.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISelectAxesForMotionDialogueService
    {
        (bool IsDialogueConfirmed, IEnumerable<AxisSelectionCandidate> Selections) ShowDialogue(IEnumerable<AxisCamp> axes, int licensedAxes);
    }
}
