/*
 * Root of the device tree: a synthetic node at address 0 whose Info lists the expected NIC wiring.
 * Port 1 holds the primary NIC peer, port 2 holds the optional secondary NIC peer, and ports 0 and
 * 3 are unused. The static helpers scan the device list to pick those peers before construction.
 * The node shares the DevicesInTree dictionary passed in by its tree.
 */
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace DiagnosticTool
{
    //Do not check isomorphic 2 trees by these objects
    public class MasterNode : IDeviceNode, INodeDrawingInfoOwner, IRedundancyLoopbackNode
    {
        private readonly DeviceInfo _deviceInfo;
        public const ushort MASTER_ADDRESS = 0;
        public List<PortNode> PortChildren { get; } = new List<PortNode>();
        public NodeDrawingInfo NodeDrawingInfo { get; } = new NodeDrawingInfo();
        public RedundancyLoopbackInfo RedundancyLoopbackInfo { get; set; } = new RedundancyLoopbackInfo();
        private readonly List<DeviceNode> _emptyList = new List<DeviceNode>();

        public MasterNode(ushort primaryNicExpectAddress, ushort? secondaryNicExpectAddress, Dictionary<ushort, IDeviceNode> devicesInTree)
        {
            // P1 uses the ushort overload, so a primary NIC address of 0 throws. A null secondary
            // address leaves P2 as None.
            _deviceInfo = new DeviceInfo
            {
                Address = Address,
                IsOffline = false,
                P0 = new ConnectState(ConnectType.None),
                P1 = new ConnectState(primaryNicExpectAddress),
                P2 = secondaryNicExpectAddress == null ? new ConnectState(ConnectType.None) : new ConnectState(secondaryNicExpectAddress.Value),
                P3 = new ConnectState(ConnectType.None),
            };

            DevicesInTree = devicesInTree;
        }

        public Dictionary<ushort, IDeviceNode> DevicesInTree { get; }
        /// <summary>
        /// Builds a new list on each call, with port 1 children first and then virtual-port
        /// children.
        /// </summary>
        public List<DeviceNode> DeviceChildren => Port1Devices.Concat(PortVirtualDevices).ToList();

        /// <summary>
        /// Both properties fall back to the same _emptyList instance when the port node is absent.
        /// </summary>
        public List<DeviceNode> Port1Devices => this.GetPortNode(1)?.DeviceChildren ?? _emptyList;

        public List<DeviceNode> PortVirtualDevices => this.GetPortNode(PortNode.VIRTUAL_PORT)?.DeviceChildren ?? _emptyList;

        public bool IsMasterNode => true;
        public ushort Address => MASTER_ADDRESS;
        public IDeviceInfo Info => _deviceInfo;
        public IDeviceNode ParentDevice => null;

        public static ushort GetPrimaryNicConnectedAddress(IList<IDeviceInfo> devices)
        {
            // Prefers the first online device whose port 0 expects the primary NIC. Otherwise it
            // takes the offline candidate with the highest address; for example, offline
            // candidates at 1003 and 1007 give 1007.
            var primaryNicConnected = devices
                .FirstOrDefault(a => !a.IsOffline && a.P0.ExpectConnection == ConnectType.PrimaryNic)
                ?? devices
                    .Where(a => a.IsOffline && a.P0.ExpectConnection == ConnectType.PrimaryNic)
                    ?.MaxBy(a => a.Address);

            return primaryNicConnected.Address;
        }

        public static ushort? GetSecondaryNicConnectedAddress(IList<IDeviceInfo> devices)
        {
            // Searches ports 1–3 of each device. The first online match wins over any offline one,
            // offline ties go to the first in list order, and no match returns null.
            var secondaryNicConnected = devices
                .FirstOrDefault(a => !a.IsOffline && a.Port123().Any(p => p.State.ExpectConnection == ConnectType.SecondaryNic))
                    ?? devices.FirstOrDefault(a => a.IsOffline && a.Port123().Any(p => p.State.ExpectConnection == ConnectType.SecondaryNic));

            return secondaryNicConnected?.Address;
        }
    }
}
