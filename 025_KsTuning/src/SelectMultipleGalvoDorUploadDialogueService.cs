using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SelectMultipleGalvoDorUploadDialogueService : ISelectMultipleGalvoDorUploadDialogueService
    {
        public (bool IsDialogueConfirmed, IEnumerable<IoDownloadUploadCandidate> Selections) ShowDialogue(IEnumerable<IoCamp> galvodor)
        {
            SelectMultipleGalvoDorUploadDialogue dlg = new SelectMultipleGalvoDorUploadDialogue(galvodor);
            Locator.MainWindow.OwnWindow(dlg);
            // ShowDialog completes before Candidates is read, so the returned list matches the
            // final choices.
            return (dlg.ShowDialog() == true, dlg.Candidates);
        }
    }
}
