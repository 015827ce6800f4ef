/*
 * A single port of a device in the tree. It owns the devices wired below it and its own drawing
 * and redundancy data. It also points back to its owning device, so traversal can move both up and
 * down.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Windows;

namespace DiagnosticTool
{
    public class PortNode : INodeDrawingInfoOwner, IRedundancyLoopbackNode
    {
        /// <summary>
        /// Lies outside the physical ports 0–3 and serves as the port number and Info slot key for
        /// the virtual port.
        /// </summary>
        public const int VIRTUAL_PORT = 1000;

        public List<DeviceNode> DeviceChildren { get; } = new List<DeviceNode>();
        public int PortNumber { get; }
        public IDeviceNode OwnerDevice { get; }
        public NodeDrawingInfo NodeDrawingInfo { get; } = new NodeDrawingInfo();
        public RedundancyLoopbackInfo RedundancyLoopbackInfo { get; set; } = new RedundancyLoopbackInfo();
        public bool IsRedundancyEndPort { get; set; }

        public PortNode(int portNumber, IDeviceNode ownerDevice)
        {
            PortNumber = portNumber;
            OwnerDevice = ownerDevice;
        }

        public PortNode(int portNumber, IDeviceNode ownerDevice,bool isRedundancyEndPort) :this( portNumber,  ownerDevice)
        {
            IsRedundancyEndPort = isRedundancyEndPort;
        }

        public override string ToString()
        {
            return PortNumber.ToString();
        }
    }
}
