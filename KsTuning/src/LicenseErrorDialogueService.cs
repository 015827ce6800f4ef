/*
 * Shows the modal license error dialogue built from the missing license names and a message,
 * discarding the dialogue result.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class LicenseErrorDialogueService : ILicenseErrorDialogueService
    {
        public void ShowDialogue(IEnumerable<string> licensesMissing, string message)
        {
            LicenseErrorDialogue dialogue = new LicenseErrorDialogue(licensesMissing, message);
            Locator.MainWindow.OwnWindow(dialogue);
            dialogue.ShowDialog();
        }
    }
}
