/*
 * Tells the generic row manager which error counters to show for a device and how to build and key
 * their rows. HasError checks six per-device flags and returns every counter kind that is set.
 * CreateRow builds one ErrorCounterRow for each kind returned. GetKeyForRow keys each row by
 * address plus kind, so one device with two flagged kinds yields two separate rows. The generic
 * argument is unused here and is typed as object.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.AppCore;

namespace DiagnosticTool
{
    public class ErrorCounterManager : ErrorRowManagerBase<ErrorCounterRow, ErrorCounterKey, ErrorCounterType,object >
    {
        public ErrorCounterManager(IDispatcherInvoker dispatcherInvoker) : base(dispatcherInvoker)
        {
        }

        protected override bool HasError(DeviceDetails device, object arg, out List<ErrorCounterType> errors)
        {
            // The list is always created, even when nothing is flagged, so callers get an empty
            // list rather than null.
            errors = new List<ErrorCounterType>();
            if (device.WorkingCounterErrorAny)
            {
                errors.Add(ErrorCounterType.WorkingCounterError);
            }
            if (device.AbnormalStateChangeAny)
            {
                errors.Add(ErrorCounterType.AbnormalStateChange);
            }
            if (device.SlaveNotPresentAny)
            {
                errors.Add(ErrorCounterType.SlaveNotPresent);
            }
            if (device.GetPortFrameErrorAny)
            {
                errors.Add(ErrorCounterType.PortFrameError);
            }
            if (device.GetPortPhysicalLayerErrorAny)
            {
                errors.Add(ErrorCounterType.PortPhysicalLayerError);
            }
            if (device.GetPortLostLinkAny)
            {
                errors.Add(ErrorCounterType.PortLostLink);
            }

            // The kinds are checked in a fixed order, so a device with both working-counter and
            // lost-link errors yields [WorkingCounterError, PortLostLink].
            return errors.Count > 0;
        }

        protected override ErrorCounterRow CreateRow(DeviceDetails device, ErrorCounterType errorType)
        {
            return new ErrorCounterRow(device, errorType);
        }


        protected override ErrorCounterKey GetKeyForRow(DeviceDetails device, ErrorCounterType errorType)
        {
            return new ErrorCounterKey
            {
                DeviceAddress = device.Address,
                CounterType = errorType
            };
        }
    }
}
