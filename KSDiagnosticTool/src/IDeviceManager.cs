/*
 * Holds the slave devices and their details. It refreshes them from a diagnostics snapshot and
 * returns a summary of the update, and it can clear them. It also exposes the current selection,
 * the master information and a non-operational message with its visibility.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;

namespace DiagnosticTool
{
    public interface IDeviceManager
    {
        SmartCollection<IDeviceInfo> SlaveDevices { get; }
        SmartCollection<DeviceDetails> SlaveDeviceDetailsList { get; }
        Task<DeviceUpdateSummary> UpdateMasterAndSlaves(SubsystemDiagnostics2 subsystemDiagnostics);
        Task ClearSlaveDevices();
        DeviceDetails SelectedDeviceDetails { get; }
        bool IsSlaveDeviceSelected { get; }
        bool IsMasterSelected { get; }
        MasterInfo MasterInfo { get; }
        bool IsNonOpMessageVisible { get; }
        string NonOpMessage { get; }
    }
}
