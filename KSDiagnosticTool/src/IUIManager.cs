/*
 * Gathers what the window shows: five error tables, each a row manager of its own row type, plus
 * the device and tree managers, a search string and the table titles. State mismatch rows take an
 * EtherCAT state as their update argument; the other tables take a plain object. UpdateUI
 * refreshes everything from a snapshot, ClearUI empties it and SelectDevice picks a device by
 * address.
 */
using System.Threading.Tasks;

namespace DiagnosticTool
{
    public interface IUIManager
    {
        IErrorRowManager<ErrorCodeRow, object> ErrorCodeManager { get; }
        IErrorRowManager<ErrorCounterRow, object> ErrorCounterManager { get; }
        IErrorRowManager<OfflineRow, object> OfflineRowManager { get; }
        IErrorRowManager<PortDisconnectedRow, object> PortDisconnectedRowManager { get; }
        IDeviceManager DeviceManager { get; }
        IErrorRowManager<StateMismatchRow, RennoLix.KINGSTAR.Base.EthercatState> StateMismatchManager { get; }
        ITreeManager TreeManager { get; }
        string AllDevicesSearchInput { get; set; }
        string ErrorCounterTitle { get; }
        string ErrorCodeTitle { get; }
        string OfflineTitle { get; }
        string PortDisconnectedTitle { get; }
        string StateMismatchTitle { get; }
        Task UpdateUI(SubsystemDiagnostics2 diag);
        void ClearUI();
        void SelectDevice(ushort deviceAddress);
    }
}
