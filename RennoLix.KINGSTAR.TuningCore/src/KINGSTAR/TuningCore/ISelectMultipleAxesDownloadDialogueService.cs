/*
 * Dialogue for choosing several axes to download to; it returns a confirmed flag and the selected
 * candidates.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISelectMultipleAxesDownloadDialogueService
    {
        (bool IsDialogueConfirmed, IEnumerable<AxisSelectionCandidate> Selections) ShowDialogue(IEnumerable<AxisCamp> axes);
    }
}
