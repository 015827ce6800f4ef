using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The real-time subsystem's settings shown on the general page, and its network interfaces.
    /// </summary>
    public interface IRtxConfigurator : INotifyPropertyChanged
    {
        uint HalTimerPeriod { get; set; }
        bool DisplayServerConsoleUserInterface { get; set; }
        bool NetworkVerbose { get; set; }
        bool IsRestartSubsystemOrNetworkNeeded { get; }

        IConfigNetworkInterface CreateNetworkInterface(string name, string driverDllPath, string deviceInstanceID, string pciBusLocation);
        void DeleteNetworkInterface(string name);
        void CreateVirtualNetworkInterface();
    }

    public interface INicScanner : INotifyPropertyChanged
    {
        bool IsScanning { get; }
        event EventHandler<OnNicsScannedEventArgs> OnScanned;
        (IList<Nic> nics, bool rtxSuccess) ScanAndUpdateRtxSupportedNics();
    }

    /// <summary>
    /// The adapters the real-time drivers support, keyed by DeviceModelKey (vendor id + device id).
    /// </summary>
    public interface IRtxSupportedNicsCache
    {
        Dictionary<string, RtxSupportedNicInfo> SupportedNics { get; }
    }

    public interface IWinNicDriverDataManager
    {
        NicDriverDataContainer WindowsDriverDataCache { get; }
        void SaveWindowsDriverData(IEnumerable<Nic> nics);
        NicDriverData GetWindowsDriverData(string vendorID, string deviceID);
        NicDriverData GetWindowsDriverData(string pnpDeviceID);
    }

    /// <summary>
    /// What Windows knows of the machine's network adapters: the adapters, their hardware ids and
    /// names, and the driver each one runs. Every result is keyed by PNP device id.
    /// </summary>
    public interface ISystemDeviceInfoGetter
    {
        IEnumerable<Nic> GetNics();
        Dictionary<string, DevInstHardwareInfo> GetHardwareIdsByPnpDeviceIds(IEnumerable<string> pnpDeviceIds);
        Dictionary<string, DevInstDriverInfo> GetDriverInfo(string hardwareId, IEnumerable<string> pnpDeviceIds);
    }

    public interface INicToKs
    {
        NicConversionError ConvertToKingstar(Nic nic, int ksInstanceId, NicRole nicRole);
    }

    public interface INicToWindows
    {
        NicConversionError ConvertToWindows(Nic nic);
    }

    public interface IToKsNicDialogueService
    {
        /// <summary>
        /// Asks whether the adapter should be given to KINGSTAR; Cancel means no.
        /// </summary>
        MessageBoxResult ShowDialouge(string nicName, string ipAddress, ToKsNicCase toKsNicCase);
    }

    public interface IMultipleToKsNicDialogueService
    {
        ExecuteAutoConversion ShowDialogue(Nic nic, IEnumerable<Nic> otherAffectedNics);
    }

    public interface IMultipleToWindowsNicDialogueService
    {
        ExecuteAutoConversion ShowDialogue(Nic nic, IEnumerable<Nic> otherAffectedNics);
    }

    public interface INicPropertiesSelectionDialogueService
    {
        /// <summary>
        /// Returns the chosen instance and role, or two nulls when cancelled.
        /// </summary>
        (int? instanceId, NicRole? nicRole) ShowDialouge();
    }

    /// <summary>
    /// The KINGSTAR runtime instances, by id.
    /// </summary>
    public interface IRuntimeDataRepository
    {
        bool Contains(int id);
        void AddRuntime(int id, int coreAffinity);
    }
}
