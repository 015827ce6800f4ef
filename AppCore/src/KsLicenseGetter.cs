/*
 * Reads the runtime's license status from a named real-time shared memory block into a
 * KsLicenseInfo. It can also compare such an info with the real-time subsystem's LicenseInfo, or
 * convert one into the other. GetLicenses picks the block name from the instance id, makes nine
 * 4-byte reads in a fixed field order, closes the block and logs every value. It returns null when
 * the block cannot be opened.
 */
using RennoLix.RTX64.RTAPI.IO;
using log4net;
using System;
using System.Reflection;
using RennoLix.KINGSTAR.OpcUa.Management;

namespace RennoLix.KINGSTAR.AppCore 
{
    public static class KsLicenseGetter
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static KsLicenseInfo GetLicenses(int KingstarinstnaceId)
        {
            RTSharedMemory kingstarLicense;
            // Instance 0 uses the bare name, and any other id n adds "_n"; for example, 3 gives
            // KsLicenseStatus_3.
            var licenseName = KingstarinstnaceId == 0 ? "KsLicenseStatus"
                                                : string.Format("KsLicenseStatus_{0}", KingstarinstnaceId);
            try
            {
                kingstarLicense = RTSharedMemory.OpenExisting(licenseName);
            }
            catch (Exception)
            {
                // A missing block is only logged and reported as null, so callers must handle a
                // null result.
                _logger.Error("Failed to open shared memory " + licenseName);
                return null;
            }

            // The one buffer is reused: each read overwrites it before its bytes are converted, so
            // the reads must stay in the same order as the fields.
            byte[] licenseBytes = new byte[4];
            KsLicenseInfo licenseInfo = new KsLicenseInfo();

            kingstarLicense.Read(licenseBytes, 0, 4);
            licenseInfo.CustomerId = BitConverter.ToInt32(licenseBytes, 0);

            kingstarLicense.Read(licenseBytes, 0, 4);
            // Boolean fields still take 4 bytes each, but only the first byte decides the value;
            // any nonzero byte means true.
            licenseInfo.Fieldbus = BitConverter.ToBoolean(licenseBytes, 0);

            kingstarLicense.Read(licenseBytes, 0, 4);
            licenseInfo.Cycle = BitConverter.ToInt32(licenseBytes, 0);

            kingstarLicense.Read(licenseBytes, 0, 4);
            licenseInfo.Redundancy = BitConverter.ToBoolean(licenseBytes, 0);

            kingstarLicense.Read(licenseBytes, 0, 4);
            licenseInfo.Hotconnect = BitConverter.ToBoolean(licenseBytes, 0);

            kingstarLicense.Read(licenseBytes, 0, 4);
            licenseInfo.MultiInstance = BitConverter.ToBoolean(licenseBytes, 0);

            kingstarLicense.Read(licenseBytes, 0, 4);
            licenseInfo.Motion = BitConverter.ToInt32(licenseBytes, 0);

            kingstarLicense.Read(licenseBytes, 0, 4);
            licenseInfo.Axes = BitConverter.ToInt32(licenseBytes, 0);

            kingstarLicense.Read(licenseBytes, 0, 4);
            licenseInfo.PLC = BitConverter.ToBoolean(licenseBytes, 0);

            kingstarLicense.Close();

            _logger.Info(string.Format("CustomerId: {0}", licenseInfo.CustomerId));
            _logger.Info(string.Format("Fieldbus: {0}", licenseInfo.Fieldbus));
            _logger.Info(string.Format("Cycle: {0}", licenseInfo.Cycle));
            _logger.Info(string.Format("Redundancy: {0}", licenseInfo.Redundancy));
            _logger.Info(string.Format("Hotconnect: {0}", licenseInfo.Hotconnect));
            _logger.Info(string.Format("MultiInstance: {0}", licenseInfo.MultiInstance));
            _logger.Info(string.Format("Motion: {0}", licenseInfo.Motion));
            _logger.Info(string.Format("Axes: {0}", licenseInfo.Axes));
            _logger.Info(string.Format("PLC: {0}", licenseInfo.PLC)); 

            return licenseInfo;
        }
    }

    /// <summary>
    /// Compares the runtime's licence fields (KsLicenseInfo, as KsLicenseGetter reads them from shared
    /// memory or the remote controller from the server) with the real-time subsystem's licence.
    /// </summary>
    public static class KsLicenseInfoExtensions
    {
        /// <summary>
        /// A null real-time license never matches. Otherwise every flag, the motion level and the
        /// axis count must all agree.
        /// </summary>
        public static bool IsLicenseMatched(this KsLicenseInfo ks, LicenseInfo rtLicense)
        {
            if (rtLicense == null)
            {
                return false;
            }

            return ks.Fieldbus == rtLicense.IsFieldBusLicensed
                && ks.HighSpeed == rtLicense.IsHighSpeedLicensed
                && ks.Redundancy == rtLicense.IsCableRedundancyLicensed
                && ks.Hotconnect == rtLicense.IsHotConnectLicensed
                && ks.MultiInstance == rtLicense.IsMultiMasterLicensed
                && ks.Motion == rtLicense.MotionLevel
                && ks.IsAxisLicenseMatch(rtLicense)
                && ks.PLC == rtLicense.IsPLCLicensed;
        }

        /// <summary>
        /// Axes are not compared when the motion level is 0. Above 32, any two counts match, so 40
        /// and 64 agree but 32 and 40 do not.
        /// </summary>
        private static bool IsAxisLicenseMatch(this KsLicenseInfo ks, LicenseInfo rtLicense)
        {
            if (ks.Motion == 0){ return true; }

            return ks.Axes == rtLicense.MaxMotionAxisCount
                || (ks.Axes > 32 && rtLicense.MaxMotionAxisCount > 32); 
        }
        
        /// <summary>
        /// Copies every flag and the motion level, and puts Axes into AxisCountInAxisPackage.
        /// MaxMotionAxisCount, which IsAxisLicenseMatch reads, is left unset here.
        /// </summary>
        public static LicenseInfo ToLicenseInfo(this KsLicenseInfo ks)
        {
            var l = new LicenseInfo();
            l.AxisCountInAxisPackage = ks.Axes;
            l.IsCableRedundancyLicensed = ks.Redundancy;
            l.IsFieldBusLicensed = ks.Fieldbus;
            l.IsHighSpeedLicensed = ks.HighSpeed;
            l.IsHotConnectLicensed = ks.Hotconnect;
            l.IsMultiMasterLicensed = ks.MultiInstance;
            l.IsPLCLicensed = ks.PLC;
            l.MotionLevel = ks.Motion;
            return l;
        }
    }
}
