/*
 * Represents one slave device in the device tree: it wraps the device's IDeviceInfo, keeps a link
 * to its parent device and a list of port child nodes, and carries drawing and redundancy-loopback
 * data for rendering.
 */
using System.Collections.Generic;

namespace DiagnosticTool
{
    public class DeviceNode : IDeviceNode, INodeDrawingInfoOwner, IRedundancyLoopbackNode
    {
        public List<PortNode> PortChildren { get; } = new List<PortNode>();
        public NodeDrawingInfo NodeDrawingInfo { get; } = new NodeDrawingInfo();
        public RedundancyLoopbackInfo RedundancyLoopbackInfo { get; set; } = new RedundancyLoopbackInfo();

        public DeviceNode(IDeviceInfo deviceInfo, IDeviceNode parentDevice)
        {
            Info = deviceInfo;
            ParentDevice = parentDevice;
        }

        /// <summary>
        /// A DeviceNode is never the master.
        /// </summary>
        public bool IsMasterNode => false;

        public ushort Address => Info.Address;

        public IDeviceInfo Info { get; }

        public IDeviceNode ParentDevice { get; }

        public override string ToString()
        {
            // Debug text, for example "5 IsPortsParent:True" for address 5 whose device expects
            // port nodes.
            return $"{Address} IsPortsParent:{Info.IsDeviceExpectWithPortNodes()}";
        }
    }
}
