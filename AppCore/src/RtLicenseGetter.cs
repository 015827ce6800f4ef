/*
 * Reads the runtime's license list through an RTX64 Product object and turns it into a
 * LicenseInfo. GetValidLicenses keeps only entries with major version 4 whose status is valid or
 * bundled. GetValidLicenseInfo then sets each feature flag when any kept entry carries the
 * matching feature name. It derives the core count, motion level and axis package from the option
 * strings of the core, motion and axis entries. Each value, plus the derived MaxMotionAxisCount,
 * is written to the log before the object is returned.
 */
using static RennoLix.RTX64.Config.Product;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class RtLicenseGetter
    {
        /// <summary>
        /// Feature name and option prefixes for the motion license; getMotionLevel maps the M value
        /// to levels 1 to 4.
        /// </summary>
        const string MOTION_LICENSE_NAME = "ksm64";
        const string MOTION_LV1 = "options=1,M=1";
        const string MOTION_LV2 = "options=1,M=2";
        const string MOTION_LV3 = "options=1,M=3";
        const string MOTION_LV4 = "options=1,M=4";

        /// <summary>
        /// Core license options; the PRO value becomes LicenseInfo.CoreCount unchanged.
        /// </summary>
        const string CORE_LICENSE_NAME = "rtx64";
        const string CORE_1 = "options=1,PRO=1";
        const string CORE_2 = "options=1,PRO=2";
        const string CORE_3 = "options=1,PRO=3";
        const string CORE_7 = "options=1,PRO=7";
        const string CORE_63 = "options=1,PRO=63";

        /// <summary>
        /// Axis license options. Each prefix maps to one of the LicenseInfo axis package constants,
        /// with UL becoming AXIS_PACKAGE_UNLIMITED.
        /// </summary>
        const string AXIS_LICENSE_NAME = "ksa64";
        const string AXIS_8 = "options=1,A=8";
        const string AXIS_16 = "options=1,A=16";
        const string AXIS_32 = "options=1,A=32";
        const string AXIS_UL = "options=1,A=UL";

        /// <summary>
        /// Features that are simply on or off: a kept entry with this exact feature name sets the
        /// matching flag.
        /// </summary>
        const string HIGH_SPEED_LICENSE_NAME = "kst64";
        const string MULTI_MASTER_LICENSE_NAME = "ksmm64";
        const string FIELD_BUS_LICENSE_NAME = "ksio64";
        const string PLC_LICENSE_NAME = "axel64";
        const string HMI_LICENSE_NAME = "hmi64";
        const string HOT_CONNECT_LICENSE_NAME = "kshc64";
        const string CABLE_REDUNDANCY_LICENSE_NAME = "kscr64";

        const string VISION_LICENSE_NAME = "vis64";
        const string TCP_LICENSE_NAME = "tcp64";
        const string SDK_LICENSE_NAME = "sdk64";

        /// <summary>
        /// Logger named after this class, used for the license summary.
        /// </summary>
        static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One shared Product instance serves every call.
        /// </summary>
        static readonly RennoLix.RTX64.Config.Product _product = new RennoLix.RTX64.Config.Product();

        /// <summary>
        /// The query is deferred: GetLicenses runs once here, but the Where filters are applied
        /// again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<RT_LICENSE_INFO> GetValidLicenses()
        {
            return _product.GetLicenses().
                Where(b => b.majorVersion == 4).
                Where(b => b.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID || b.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_BUNDLED);
        }

        public static LicenseInfo GetValidLicenseInfo()
        {
            var lics = GetValidLicenses();

            var lic = new LicenseInfo();
            // Each Any walks the filtered result again. A flag is false when no kept entry has
            // that name, including when the list is empty.
            lic.IsHighSpeedLicensed = lics.Any(b => b.featureName == HIGH_SPEED_LICENSE_NAME);
            lic.IsMultiMasterLicensed = lics.Any(b => b.featureName == MULTI_MASTER_LICENSE_NAME);
            lic.IsFieldBusLicensed = lics.Any(b => b.featureName == FIELD_BUS_LICENSE_NAME);
            lic.IsPLCLicensed = lics.Any(b => b.featureName == PLC_LICENSE_NAME);
            lic.IsHMILicensed = lics.Any(b => b.featureName == HMI_LICENSE_NAME);
            lic.IsHotConnectLicensed = lics.Any(b => b.featureName == HOT_CONNECT_LICENSE_NAME);
            lic.IsCableRedundancyLicensed = lics.Any(b => b.featureName == CABLE_REDUNDANCY_LICENSE_NAME);
            lic.IsVisionLicensed = lics.Any(b => b.featureName == VISION_LICENSE_NAME);
            lic.IsTcpLicensed = lics.Any(b => b.featureName == TCP_LICENSE_NAME);
            lic.IsSdkLicensed = lics.Any(b => b.featureName == SDK_LICENSE_NAME);

            // These three values come from option strings rather than from feature presence, and
            // an empty list leaves all of them at 0.
            lic.CoreCount = getCoreCount(lics);
            lic.MotionLevel = getMotionLevel(lics);
            lic.AxisCountInAxisPackage = getAxisCountInAxisPackage(lics);

            _logger.Info($"IsHighSpeedLicensed: {lic.IsHighSpeedLicensed}");
            _logger.Info($"IsMultiMasterLicensed: {lic.IsMultiMasterLicensed}");
            _logger.Info($"IsFieldBusLicensed: {lic.IsFieldBusLicensed}");
            _logger.Info($"IsPLCLicensed: {lic.IsPLCLicensed}");
            _logger.Info($"IsHMILicensed: {lic.IsHMILicensed}");
            _logger.Info($"IsHotConnectLicensed: {lic.IsHotConnectLicensed}");
            _logger.Info($"IsCableRedundancyLicensed: {lic.IsCableRedundancyLicensed}");
            _logger.Info($"IsVisionLicensed: {lic.IsVisionLicensed}");
            _logger.Info($"IsTcpLicensed: {lic.IsTcpLicensed}");
            _logger.Info($"IsSdkLicensed: {lic.IsSdkLicensed}");
            _logger.Info($"CoreCount: {lic.CoreCount}");
            _logger.Info($"MotionLevel: {lic.MotionLevel}");
            _logger.Info($"AxisCountInAxisPackage: {lic.AxisCountInAxisPackage}");
            _logger.Info($"MaxMotionAxisCount: {lic.MaxMotionAxisCount}");
            return lic;
        }

        /// <summary>
        /// Checks prefixes from the largest count down, so the highest tier among several core
        /// entries wins: entries starting with PRO=3 and PRO=7 give 7. No core entry, or none with
        /// a known prefix, gives 0.
        /// </summary>
        static int getCoreCount(IEnumerable<RT_LICENSE_INFO> licenses)
        {
            var options = licenses.
                Where(b => b.featureName == CORE_LICENSE_NAME).
                Select(b => b.options.Raw);

            if (options.Any(b => b.StartsWith(CORE_63))) return 63;
            if (options.Any(b => b.StartsWith(CORE_7))) return 7;
            if (options.Any(b => b.StartsWith(CORE_3))) return 3;
            if (options.Any(b => b.StartsWith(CORE_2))) return 2;
            if (options.Any(b => b.StartsWith(CORE_1))) return 1;

            return 0;
        }

        /// <summary>
        /// Same highest-first rule: entries with A=16 and A=UL give 256. The returned values are
        /// the LicenseInfo constants, so ValidLicenses can match them exactly.
        /// </summary>
        static int getAxisCountInAxisPackage(IEnumerable<RT_LICENSE_INFO> licenses)
        {
            var options = licenses.
                Where(b => b.featureName == AXIS_LICENSE_NAME).
                Select(b => b.options.Raw);

            if (options.Any(b => b.StartsWith(AXIS_UL))) return LicenseInfo.AXIS_PACKAGE_UNLIMITED;
            if (options.Any(b => b.StartsWith(AXIS_32))) return LicenseInfo.AXIS_PACKAGE_LV3;
            if (options.Any(b => b.StartsWith(AXIS_16))) return LicenseInfo.AXIS_PACKAGE_LV2;
            if (options.Any(b => b.StartsWith(AXIS_8))) return LicenseInfo.AXIS_PACKAGE_LV1;

            return 0;
        }

        /// <summary>
        /// Same highest-first rule for motion: entries with M=1 and M=3 give level 3. No such entry
        /// gives 0, which LicenseInfo treats as no motion license.
        /// </summary>
        static int getMotionLevel(IEnumerable<RT_LICENSE_INFO> licenses)
        {
            var options = licenses.
                Where(b => b.featureName == MOTION_LICENSE_NAME).
                Select(b => b.options.Raw);

            if (options.Any(b => b.StartsWith(MOTION_LV4))) return 4;
            if (options.Any(b => b.StartsWith(MOTION_LV3))) return 3;
            if (options.Any(b => b.StartsWith(MOTION_LV2))) return 2;
            if (options.Any(b => b.StartsWith(MOTION_LV1))) return 1;

            return 0;
        }
    }
}
