/*
 * License store that always reports the unlimited license; its auto-update does nothing and
 * completes immediately.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class UnlimitedLicenseStore : PropertyChangedBase, ILicenseStore
    {
        public LicenseInfo CurrentLicenses { get; } = LicenseInfo.GetUnlimitedLicense();

        public Task StartLicenseAutoUpdate()
        {
            return Task.CompletedTask;
        }
    }
}
