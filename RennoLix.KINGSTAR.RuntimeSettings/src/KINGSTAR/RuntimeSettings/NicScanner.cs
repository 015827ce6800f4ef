/*
 * Builds the list of network adapters whose device model is known to the RTX supported-NICs cache,
 * and fills each with hardware, driver, RTX, instance and recommendation data.
 * ScanAndUpdateRtxSupportedNics sets IsScanning for the duration, runs the fill steps in a fixed
 * order because each step reads values an earlier one wrote, logs every NIC, raises OnScanned and
 * returns the list with a success flag. Any exception is logged and swallowed; the event still
 * fires and the flag is then false.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class NicScanner : PropertyChangedBase, INicScanner
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        private readonly Network _network;
        private readonly IRtxSupportedNicsCache _rtxSuppportedNicsCache;
        private readonly IKsRecommendedNics _ksRecommendedNics;
        private readonly ISystemDeviceInfoGetter _systemDeviceInfoGetter;

        private bool _isScanning = false;
        public bool IsScanning
        {
            get { return _isScanning; }
            private set
            {
                if (_isScanning == value)
                {
                    return;
                }
                _isScanning = value;
                RaisePropertyChanged(nameof(IsScanning));
            }
        }

        public event EventHandler<OnNicsScannedEventArgs> OnScanned;

        public NicScanner(Network network, IRtxSupportedNicsCache rtxSupportedNicsCache, IKsRecommendedNics ksRecommendedNics, ISystemDeviceInfoGetter systemDeviceInfoGetter)
        {
            this._network = network;
            this._rtxSuppportedNicsCache = rtxSupportedNicsCache;
            this._ksRecommendedNics = ksRecommendedNics;
            this._systemDeviceInfoGetter = systemDeviceInfoGetter;
        }

        public (IList<Nic> nics, bool rtxSuccess) ScanAndUpdateRtxSupportedNics()
        {
            IsScanning = true;

            // Starts as an empty list, so a failure before the filter completes returns and
            // reports an empty list; a failure after it returns the filtered NICs as far as they
            // were filled.
            IList<Nic> result = new List<Nic>();
            bool rtxSuccess = false;
            try
            {
                // Keeps only NICs whose DeviceModelKey (vendor id followed by device id) is a key
                // in the supported cache.
                result = _systemDeviceInfoGetter.GetNics()
                    .Where(e => _rtxSuppportedNicsCache.SupportedNics.ContainsKey(e.DeviceModelKey)).ToList();
                UpdateNicProps(result);

                result.ToList().ForEach(nic =>
                {
                    _logger.Debug($"{nic.Name} PNPDeviceID:{nic.PNPDeviceID} RtxFriendlyName:{nic.RtxFriendlyName} KingstarInstanceId:{nic.KingstarInstanceId}");
                });

                rtxSuccess = true;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
            }

            // Reached on success and on failure alike, so IsScanning is cleared and OnScanned
            // raised in both cases.
            IsScanning = false;
            RasieOnScanned(new OnNicsScannedEventArgs(result));
            return (result, rtxSuccess);
        }

        /// <summary>
        /// Order matters: HardwareID from the first step is the lookup input of setDriverInfo,
        /// DriverType from setDriverInfo decides whether setRtxNicProperties copies the IP address,
        /// and RtxFriendlyName from that step drives setKingstarNIcInfo.
        /// </summary>
        private void UpdateNicProps(IEnumerable<Nic> rtxSupportedNics)
        {
            setHardwareIdAndName(rtxSupportedNics);
            setDriverInfo(rtxSupportedNics);
            setRtxNicProperties(rtxSupportedNics, _network.GetAllNetworkInterfaces());
            setKingstarNIcInfo(rtxSupportedNics);
            setIsKsRecommended(rtxSupportedNics);
        }

        private void setHardwareIdAndName(IEnumerable<Nic> rtxSupportedNics)
        {
            var deviceId2DriverInfo = _systemDeviceInfoGetter.GetHardwareIdsByPnpDeviceIds(rtxSupportedNics.Select(e => e.PNPDeviceID));
            foreach (var nic in rtxSupportedNics)
            {
                var driverInfo = deviceId2DriverInfo[nic.PNPDeviceID];

                nic.HardwareID = driverInfo.HardwareId;
                nic.Name = driverInfo.Name;
            }
        }
        private void setDriverInfo(IEnumerable<Nic> rtxSupportedNics)
        {
            foreach (var nic in rtxSupportedNics)
            {
                var devInstDriverInfo = _systemDeviceInfoGetter.GetDriverInfo(nic.HardwareID, new[] { nic.PNPDeviceID });
                // NICs without a driver-info entry keep their current DriverInfPath and
                // DriverType.
                if (devInstDriverInfo.ContainsKey(nic.PNPDeviceID))
                {
                    nic.DriverInfPath = devInstDriverInfo[nic.PNPDeviceID].DriverInfPath;
                    nic.DriverType = devInstDriverInfo[nic.PNPDeviceID].IsRtx64Driver ? NicDriverType.Rtx64 : NicDriverType.Windows;
                }
            }
        }

        private static void setRtxNicProperties(IEnumerable<Nic> nics, IConfigNetworkInterface[] rtxNics)
        {
            foreach (var rtxNic in rtxNics)
            {
                // SingleOrDefault throws if two NICs share a PNPDeviceID, and that exception
                // reaches the catch in ScanAndUpdateRtxSupportedNics; RTX interfaces without a
                // matching NIC are skipped.
                var matchedNic = nics.SingleOrDefault(e => e.PNPDeviceID == rtxNic.DeviceInstanceID);
                if (matchedNic != null)
                {
                    matchedNic.RtxFriendlyName = rtxNic.FriendlyName;
                    // The IPv4 address is taken only when the NIC already uses the RTX driver.
                    if (matchedNic.DriverType == NicDriverType.Rtx64)
                    {
                        matchedNic.IpAddress = rtxNic.Ipv4Address;
                    }
                }
            }
        }

        private void setKingstarNIcInfo(IEnumerable<Nic> nics)
        {
            var ksInstances = KsInstanceRegistryManager.GetKsInstances();

            foreach (var nic in nics)
            {
                // A NIC outside the RTX set cannot belong to an instance, so its instance info is
                // cleared.
                if (string.IsNullOrEmpty(nic.RtxFriendlyName))
                {
                    nic.SetKsNicInfo(null, null);
                    continue;
                }

                // Primary matches are checked before secondary ones and the first matching
                // instance wins; a NIC matching no instance keeps its current instance info.
                var ksInstance = ksInstances.FirstOrDefault(e => e.PrimaryNicRtxFriendlyName == nic.RtxFriendlyName);
                if (ksInstance != null)
                {
                    nic.SetKsNicInfo(ksInstance.InstanceId, NicRole.Primary);
                    continue;
                }

                ksInstance = ksInstances.FirstOrDefault(e => e.SecondaryNicRtxFriendlyName == nic.RtxFriendlyName);
                if (ksInstance != null)
                {
                    nic.SetKsNicInfo(ksInstance.InstanceId, NicRole.Secondary);
                }
            }
        }

        private void setIsKsRecommended(IEnumerable<Nic> nics)
        {
            foreach (var nic in nics)
            {
                // Uses the same device model key as the supported-NICs filter.
                nic.IsKsRecommended = _ksRecommendedNics.RecommendedNics.ContainsKey(nic.DeviceModelKey);
            }
        }

        private void RasieOnScanned (OnNicsScannedEventArgs args)
        {
            OnScanned?.Invoke(this, args);
        }
    }
}
