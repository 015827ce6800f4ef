/*
 * Gathers licensing and locked-device limits for the tuning tool from two sources: a config file
 * on the local machine and a live device link. GetLocalLockedDevicesCount only parses the file and
 * returns a value, without touching shared state. UpdateRuntimeInfo reads seven integers from the
 * link and publishes them through the static LicenseStore and locked-count properties, which every
 * caller shares. If UpdateRuntimeInfo fails, those properties fall back to zero counts and an
 * unlimited store.
 */
using System;
using System.Linq;
using System.Reflection;
using GDBDEVLib;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using log4net;
using System.Xml.Linq;
using System.IO;

namespace KsTuning.RennoTo
{
    public static class RuntimeInfo
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds an unlimited store until UpdateRuntimeInfo succeeds, and the failure path puts the
        /// same kind back.
        /// </summary>
        public static ILicenseStore LicenseStore { get; private set; } = new UnlimitedLicenseStore();

        /// <summary>
        /// Returns null when the config file is absent, and zero counts when the lockedslaves
        /// element or its attributes are missing.
        /// </summary>
        public static LockedInfo? GetLocalLockedDevicesCount()
        {
            // The path is the optional install directory joined with a forward-slash relative
            // path.
            string configPath = KsRuntimeInfo.OPTIONAL_KINGSTARDir + @"/bin/LLExec_RTX64.conf";
            if (!File.Exists(configPath))
            {
                return null;
            }

            LockedInfo retVal = new LockedInfo();
            XDocument configXml = XDocument.Load(configPath);

            // Only the first lockedslaves element found across all plugin elements is used; any
            // later ones are ignored.
            var lockedSlavesElement = configXml.Root.Element("plugins")
                .Elements("plugin").Elements("lockedslaves").FirstOrDefault();

            if (lockedSlavesElement != null)
            {
                XAttribute axesAttr = lockedSlavesElement.Attribute("axes");
                XAttribute modulesAttr = lockedSlavesElement.Attribute("modules");

                // A non-numeric attribute makes int.Parse throw, and nothing here catches it.
                retVal.LockedAxesCount = (axesAttr == null) ? 0 : int.Parse(axesAttr.Value);
                retVal.LockedIoModulesCount = (modulesAttr == null) ? 0 : int.Parse(modulesAttr.Value);
            }

            return retVal;
        }

        /// <summary>
        /// The device link is returned by ref so the caller keeps the new link even if reading it
        /// later fails.
        /// </summary>
        public static void UpdateRuntimeInfo(ref IDeviceLink gdbDeviceLink, IDeviceLinkHelper deviceLinkHelper)
        {
            try
            {
                gdbDeviceLink = (IDeviceLink)deviceLinkHelper.GetDeviceLink();
                // Refresh locked info
                int lockedAxesCount = gdbDeviceLink[1000, 0];
                int lockedIoModulesCount = gdbDeviceLink[1001, 0];

                int isHighSpeedLicensed = gdbDeviceLink[1002, 0];
                int motionLevel = gdbDeviceLink[1003, 0];
                int axisCountInAxisPackage = gdbDeviceLink[1004, 0];
                int isHotConnectLicensed = gdbDeviceLink[1005, 0];
                int isCableRedundancyLicensed = gdbDeviceLink[1006, 0];

                // Both counts are published only after all seven reads have succeeded, so a
                // failing read never leaves one count updated and the other stale.
                LockedAxesCount = lockedAxesCount;
                LockedIoModulesCount = lockedIoModulesCount;
                // Only three flags come from the link, and each is true only for the exact value
                // 1; the other four are always reported as licensed.
                LicenseInfo licenseInfo = new LicenseInfo
                {
                    MotionLevel = motionLevel,
                    AxisCountInAxisPackage = axisCountInAxisPackage,
                    IsHighSpeedLicensed = isHighSpeedLicensed == 1,
                    IsMultiMasterLicensed = true,
                    IsFieldBusLicensed = true,
                    IsPLCLicensed = true,
                    IsHMILicensed = true,
                    IsHotConnectLicensed = isHotConnectLicensed == 1,
                    IsCableRedundancyLicensed = isCableRedundancyLicensed == 1
                };

                _logger.Info("Licenses on the connected PLC runtime computer:");
                _logger.Info($"MotionLevel: {licenseInfo.MotionLevel}");
                _logger.Info($"AxisCountInAxisPackage: {licenseInfo.AxisCountInAxisPackage}");
                _logger.Info($"IsHighSpeedLicensed: {licenseInfo.IsHighSpeedLicensed}");
                _logger.Info($"IsHotConnectLicensed: {licenseInfo.IsHotConnectLicensed}");
                _logger.Info($"IsCableRedundancyLicensed: {licenseInfo.IsCableRedundancyLicensed}");

                LicenseStore = new CustomLicenseStore(licenseInfo);
            }
            catch (Exception ex)
            {
                _logger.Error("UpdateRuntimeInfo failed");
                _logger.Error(ex.ToString());
                // Any failure also discards limits set by an earlier successful call, leaving zero
                // locked counts and unlimited licensing.
                LockedAxesCount = 0;
                LockedIoModulesCount = 0;
                LicenseStore = new UnlimitedLicenseStore();
            }
            finally
            {
                // Communication is unlocked on every path, including failure.
                deviceLinkHelper.UnlockComm();
            }
        }

        /// <summary>
        /// Only UpdateRuntimeInfo sets these, so both stay zero until it first succeeds.
        /// </summary>
        public static int LockedAxesCount { get; private set; }
        public static int LockedIoModulesCount { get; private set; }
    }
}
