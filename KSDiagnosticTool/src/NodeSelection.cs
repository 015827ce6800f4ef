/*
 * Relays node selections: SelectNode raises DeviceSelected with the given data and does nothing
 * when no handler is subscribed.
 */
using RennoLix.KINGSTAR.AppCore;
using System;

namespace DiagnosticTool
{
    public class NodeSelection : INotifyNodeSelection, INodeSelector
    {
        public event Action<DeviceSelectionData> DeviceSelected;

        public void SelectNode(DeviceSelectionData deviceSelectionData)
        {
            DeviceSelected?.Invoke(deviceSelectionData);
        }
    }

    public class DeviceSelectionData
    {
        public ushort? Address { get; set; }
        public NodeType Type { get; set; }
    }
}
