using log4net;
using System;
using System.Reflection;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Gives an adapter back to Windows: out of the KINGSTAR instance that uses it, out of the
    /// real-time interface set, and onto the Windows driver saved for it.
    /// </summary>
    public class NicToWindows : INicToWindows
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRtxConfigurator _rtxConfigurator;
        private readonly IWinNicDriverDataManager _driverDataManager;

        public NicToWindows(IRtxConfigurator rtxConfigurator, IWinNicDriverDataManager driverDataManager)
        {
            _rtxConfigurator = rtxConfigurator;
            _driverDataManager = driverDataManager;
        }

        /// <summary>
        /// Undoes the NicToKs steps in reverse: the instance entry, then the interface, then the
        /// driver. It stops at the first failure without undoing the steps before it.
        /// </summary>
        public NicConversionError ConvertToWindows(Nic nic)
        {
            try
            {
                KsInstanceNicManager.RemoveNic(nic.RtxFriendlyName);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                return NicConversionError.KsRegistryError;
            }

            if (nic.IsInRtx64NicSet)
            {
                try
                {
                    _rtxConfigurator.DeleteNetworkInterface(nic.RtxFriendlyName);
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    return NicConversionError.Rtx64NicAddRemoveError;
                }
            }

            if (!nic.IsWindowsDriver)
            {
                try
                {
                    // The driver saved for this exact device comes first. Otherwise one saved for
                    // an adapter with the same vendor and device id is used.
                    var driverData = _driverDataManager.GetWindowsDriverData(nic.PNPDeviceID) ?? _driverDataManager.GetWindowsDriverData(nic.VendorID, nic.DeviceID);
                    if (driverData == null || !Devcon.UpdateDriver(driverData.InfPath, nic.HardwareID))
                    {
                        return NicConversionError.DriverUpdateError;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    return NicConversionError.DriverUpdateError;
                }
            }

            return NicConversionError.None;
        }
    }
}
