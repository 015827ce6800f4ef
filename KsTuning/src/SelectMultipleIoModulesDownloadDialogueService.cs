/*
 * Shows the IO module download selection dialog, owned by the main window, and returns whether it
 * was confirmed together with the chosen candidates.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SelectMultipleIoModulesDownloadDialogueService : ISelectMultipleIoModulesDownloadDialogueService
    {
        public (bool IsDialogueConfirmed, IEnumerable<IoDownloadUploadCandidate> Selections) ShowDialogue(IEnumerable<IoCamp> ioModules)
        {
            SelectMultipleIoModulesDownloadDialogue dlg = new SelectMultipleIoModulesDownloadDialogue(ioModules);
            Locator.MainWindow.OwnWindow(dlg);
            // Candidates is returned even when the dialog is cancelled, so the flag decides
            // whether it applies.
            return (dlg.ShowDialog() == true, dlg.Candidates);
        }
    }
}
