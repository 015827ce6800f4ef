/*
 * Shows the modal upload selection dialogue for several IO modules and returns confirmation
 * together with the dialogue's Candidates.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SelectMultipleIoModulesUploadDialogueService : ISelectMultipleIoModulesUploadDialogueService
    {
        public (bool IsDialogueConfirmed, IEnumerable<IoDownloadUploadCandidate> Selections) ShowDialogue(IEnumerable<IoCamp> ioModules)
        {
            SelectMultipleIoModulesUploadDialogue dlg = new SelectMultipleIoModulesUploadDialogue(ioModules);
            Locator.MainWindow.OwnWindow(dlg);
            // Candidates is read after the dialogue closes and is returned even when the user did
            // not confirm.
            return (dlg.ShowDialog() == true, dlg.Candidates);
        }
    }
}
