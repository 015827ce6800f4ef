/*
 * Describes one slave device: its address, offline flag, the connection state of four ports plus a
 * virtual one, and details that SetBy replaces; ErrorCounterType lists the counter kinds.
 */
namespace DiagnosticTool
{
    public interface IDeviceInfo
    {
        ushort Address { get; }

        bool IsOffline { get; }

        ConnectState P0 { get; }
        ConnectState P1 { get; }
        ConnectState P2 { get; }
        ConnectState P3 { get; }
        ConnectState PVirtual { get; }
        DeviceDetails Details { get; }
        void SetBy(DeviceDetails deviceInfo);
    }

    public enum ErrorCounterType
    {
        WorkingCounterError,
        AbnormalStateChange,
        SlaveNotPresent,
        PortFrameError,
        PortPhysicalLayerError,
        PortLostLink,
    }
}
