using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    internal class RecordingLicenseErrorDialogue : ILicenseErrorDialogueService
    {
        public List<string> Missing { get; } = new List<string>();

        public void ShowDialogue(IEnumerable<string> licensesMissing, string message) => Missing.AddRange(licensesMissing);
    }
}
