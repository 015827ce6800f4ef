using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISelectMultipleGalvoDorDownloadDialogueService
    {
        (bool IsDialogueConfirmed, IEnumerable<IoDownloadUploadCandidate> Selections) ShowDialogue(IEnumerable<IoCamp> galvodor);
    }
}
