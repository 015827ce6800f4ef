/*
 * Serves one license given at construction; it never changes, so StartLicenseAutoUpdate completes
 * at once with nothing to watch.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 固定许可证
    /// </summary>
    public class CustomLicenseStore : PropertyChangedBase, ILicenseStore
    {
        public CustomLicenseStore(LicenseInfo license)
        {
            this.CurrentLicenses = license;
        }

        public LicenseInfo CurrentLicenses { get; }

        public Task StartLicenseAutoUpdate()
        {
            return Task.CompletedTask;
        }
    }
}
