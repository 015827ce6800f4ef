/*
 * Shows a dialogue over the given IO modules and returns whether it was confirmed, along with the
 * selected candidates.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISelectMultipleIoModulesUploadDialogueService
    {
        (bool IsDialogueConfirmed, IEnumerable<IoDownloadUploadCandidate> Selections) ShowDialogue(IEnumerable<IoCamp> ioModules);
    }
}
