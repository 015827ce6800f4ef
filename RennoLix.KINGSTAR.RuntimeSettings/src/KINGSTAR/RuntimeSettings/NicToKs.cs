using log4net;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using System;
using System.Reflection;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Gives an adapter to a KINGSTAR instance: the real-time driver (from the adapter model's
    /// RTX64 .inf) unless it runs it already, a real-time network interface unless it is in the set
    /// already, the instance's PrimaryNIC or SecondaryNIC value, and the interface's receive and
    /// interrupt processing on the instance's core.
    /// </summary>
    public class NicToKs : INicToKs
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRtxConfigurator _rtxConfigurator;
        private readonly Network _network;
        private readonly IRtxSupportedNicsCache _rtxSupportedNicsCache;

        public NicToKs(IRtxConfigurator rtxConfigurator, Network network, IRtxSupportedNicsCache rtxSupportedNicsCache)
        {
            _rtxConfigurator = rtxConfigurator;
            _network = network;
            _rtxSupportedNicsCache = rtxSupportedNicsCache;
        }

        /// <summary>
        /// The steps run in this order and stop at the first failure, returning its error. Steps
        /// already done are not undone, so a failure can leave the adapter on the real-time driver
        /// or in the interface set with no instance.
        /// </summary>
        public NicConversionError ConvertToKingstar(Nic nic, int ksInstanceId, NicRole nicRole)
        {
            // A model missing from the cache leaves supportedNic null. That fails only the driver
            // or interface step that needs it, so an adapter already on the driver and in the set
            // still converts.
            _rtxSupportedNicsCache.SupportedNics.TryGetValue(nic.DeviceModelKey, out var supportedNic);

            if (!nic.IsRtx64Driver)
            {
                try
                {
                    if (supportedNic == null || !Devcon.UpdateDriver(supportedNic.InfFilePath, nic.HardwareID))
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

            // An adapter already in the set keeps its current name. A new interface gets a fresh
            // one, and the later steps use whichever name this ends up as.
            var rtxFriendlyName = nic.RtxFriendlyName;
            if (!nic.IsInRtx64NicSet)
            {
                try
                {
                    var pciLocation = PciBusLocationGetter.GetPciLocationByPnpDeviceId(nic.PNPDeviceID);
                    if (supportedNic == null || pciLocation == null)
                    {
                        return NicConversionError.Rtx64NicAddRemoveError;
                    }
                    rtxFriendlyName = _network.GetUniqueRtxFriendlyName(supportedNic.DriverRtdllName);
                    _rtxConfigurator.CreateNetworkInterface(rtxFriendlyName, supportedNic.DriverRtdllName, nic.PNPDeviceID, pciLocation.ToRtx64PciBusLocation);
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    return NicConversionError.Rtx64NicAddRemoveError;
                }
            }

            try
            {
                KsInstanceNicManager.SetNic(ksInstanceId, nicRole, rtxFriendlyName);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                return NicConversionError.KsRegistryError;
            }

            try
            {
                // The instance's affinity from the registry is taken as the core number for both
                // receive and interrupt processing.
                var core = (uint)RegistryHelper.GetAffinity(ksInstanceId);
                var rtxNic = _network.GetNetworkInterfaceByName(rtxFriendlyName);
                rtxNic.ReceiveIdealProcessor = core;
                rtxNic.InterruptIdealProcessor = core;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                return NicConversionError.SetNicIdealProcessorError;
            }

            return NicConversionError.None;
        }
    }
}
