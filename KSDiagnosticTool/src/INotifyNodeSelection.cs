/*
 * Publishes device selections as an event carrying the selection data.
 */
using System;

namespace DiagnosticTool
{
    public interface INotifyNodeSelection
    {
        event Action<DeviceSelectionData> DeviceSelected;
    }
}
