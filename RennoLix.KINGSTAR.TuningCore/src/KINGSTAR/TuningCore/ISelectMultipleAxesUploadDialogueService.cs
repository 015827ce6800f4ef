/*
 * Dialogue for choosing several axes to upload from; it returns a confirmed flag and the upload
 * candidates.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISelectMultipleAxesUploadDialogueService
    {
        (bool IsDialogueConfirmed, IEnumerable<AxisUploadCandidate> Selections) ShowDialogue(IEnumerable<AxisCamp> axes);
    }
}
