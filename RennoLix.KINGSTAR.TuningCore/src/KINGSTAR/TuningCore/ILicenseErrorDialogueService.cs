/*
 * Shows a dialogue that lists the missing license names together with a message.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ILicenseErrorDialogueService
    {
        void ShowDialogue(IEnumerable<string> licensesMissing, string message);
    }
}
