using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SelectMultipleGalvoDorDownloadDialogueService : ISelectMultipleGalvoDorDownloadDialogueService
    {
        public (bool IsDialogueConfirmed, IEnumerable<IoDownloadUploadCandidate> Selections) ShowDialogue(IEnumerable<IoCamp> galvodor)
        {
            SelectMultipleGalvoDorDownloadDialogue dlg = new SelectMultipleGalvoDorDownloadDialogue(galvodor);
            Locator.MainWindow.OwnWindow(dlg);
            // Candidates are read after the modal dialog closes; ignore them when noCancel is
            // false.
            return (dlg.ShowDialog() == true, dlg.Candidates);
        }
    }
}
