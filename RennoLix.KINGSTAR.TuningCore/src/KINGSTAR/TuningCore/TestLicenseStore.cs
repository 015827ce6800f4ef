/*
 * Fixed license with every feature flag set, motion level 2, no axes in the axis package and a
 * core count of 63. Starting auto-update does nothing, and the value never changes, so no change
 * notice is raised.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 测试用许可证
    /// </summary>
    public class TestLicenseStore : PropertyChangedBase, ILicenseStore
    {
        public Task StartLicenseAutoUpdate()
        {
            return Task.CompletedTask;
        }

        public LicenseInfo CurrentLicenses { get; } = new LicenseInfo()
        {
            MotionLevel = 2,
            AxisCountInAxisPackage = 0,
            CoreCount = 63,
            IsHighSpeedLicensed = true,
            IsMultiMasterLicensed = true,
            IsFieldBusLicensed = true,
            IsPLCLicensed = true,
            IsHMILicensed = true,
            IsHotConnectLicensed = true,
            IsCableRedundancyLicensed = true,
            IsVisionLicensed = true,
            IsTcpLicensed = true,
            IsSdkLicensed = true
        };
    }
}
