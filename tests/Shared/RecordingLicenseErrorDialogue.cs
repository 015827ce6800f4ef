using System.Collections.Generic;
using RennoLix.KINGSTAR.TuningCore;

namespace RennoLix.Tests
{
    /// <summary>The licence error dialogue, keeping the licences it was told are missing.</summary>
    public sealed class RecordingLicenseErrorDialogue : ILicenseErrorDialogueService
    {
        public List<string> Missing { get; } = new List<string>();

        public void ShowDialogue(IEnumerable<string> licensesMissing, string message) => Missing.AddRange(licensesMissing);
    }
}
