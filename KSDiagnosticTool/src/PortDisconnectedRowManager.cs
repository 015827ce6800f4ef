/*
 * Produces port-disconnected rows, at most one per device and keyed by its address. It reuses the
 * shared update and removal logic of the base manager.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;
using Base = RennoLix.KINGSTAR.Base;

namespace DiagnosticTool
{
    public class PortDisconnectedRowManager : ErrorRowManagerBase<PortDisconnectedRow, ushort, object, object>
    {
        public PortDisconnectedRowManager(IDispatcherInvoker dispatcherInvoker) : base(dispatcherInvoker) { }

        protected override PortDisconnectedRow CreateRow(DeviceDetails device, object errorType) => new PortDisconnectedRow(device);
        protected override ushort GetKeyForRow(DeviceDetails device, object errorType) => device.Address;
        protected override bool HasError(DeviceDetails device, object arg, out List<object> errors)
        {
            // An offline device gets no row here even if its ports read as disconnected; it
            // appears in the offline list instead.
            if (device.State == Base.EthercatState.ecatOffline)
            {
                errors = null;
                return false;
            }

            bool hasPortUnexpectedDisconnected = device.GetPortsUnexpectedDisconnected().Any();

            // A single null entry gives one row per device, however many ports are disconnected.
            errors = hasPortUnexpectedDisconnected ? new List<object>() { null } : null;

            return hasPortUnexpectedDisconnected;
        }
    }
}
