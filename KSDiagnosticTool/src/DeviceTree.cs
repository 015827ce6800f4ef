/*
 * Builds a tree of device nodes from device infos, where each device's P0 port names the address
 * of its upstream device. AddToTree first checks IsAddable, then chooses the parent and finds the
 * parent's downstream port that leads toward the new device. It creates that port node if needed,
 * attaches the device and registers it in DevicesInTree by address. Last, it records redundancy
 * loopbacks for ports that point back to devices already in the tree. A device whose upstream
 * device is not yet in the tree is rejected, so devices can only be added after their upstream
 * device.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DiagnosticTool
{
    public class DeviceTree
    {
        /// <summary>
        /// Keyed by device address; Add throws on a duplicate address. Because AddToTree rejects
        /// any device whose upstream device is missing, an empty tree has to be seeded through
        /// AddToDictionary.
        /// </summary>
        public Dictionary<ushort, IDeviceNode> DevicesInTree = new Dictionary<ushort, IDeviceNode>();
        public void AddToDictionary(IDeviceNode device)
        {
            DevicesInTree.Add(device.Address, device);
        }

        public bool AlreadyContainsDeviceConnectedToPrimaryNic
        {
            get
            {
                // Two or more devices already means the primary NIC slot is taken. On an empty
                // dictionary, FirstOrDefault yields a pair with a null Value, so the comparison is
                // false.
                if (DevicesInTree.Count >= 2) return true;
                return DevicesInTree.FirstOrDefault().Value?.Info.P0.ExpectConnection == ConnectType.PrimaryNic;
            }
        }

        /// <summary>
        /// Returns true only when the upstream device is already in the tree and has a downstream
        /// port leading to this device's address. Throws if P0 expects no address.
        /// </summary>
        public bool IsAddable(IDeviceInfo device)
        {
            if (device.P0.ExpectConnection == ConnectType.PrimaryNic && AlreadyContainsDeviceConnectedToPrimaryNic)
                return false;

            if (device.P0.ExpectAddress == null) throw new Exception($"{device.Address}'s P0 is not expect connected");
            DevicesInTree.TryGetValue(device.P0.ExpectAddress.Value, out IDeviceNode exsistingDevice);
            //even exsistingDevice is null, GetPortNumberForAddress() will still return null
            return exsistingDevice?.GetPortNumberForAddress(device.Address, isDownstreamPort: true) != null;
        }

        public bool AddToTree(IDeviceInfo deviceInfo)
        {
            if (!IsAddable(deviceInfo))
                return false;

            IDeviceNode deviceInTree = GetP0Device(deviceInfo);
            // A device that expects port nodes becomes the parent itself; otherwise the new device
            // hangs under the same parent as its upstream device.
            IDeviceNode parentDevice = deviceInTree.Info.IsDeviceExpectWithPortNodes() ? deviceInTree : deviceInTree.ParentDevice;

            var newDevice = new DeviceNode(deviceInfo, parentDevice);

            // Example: A expects port nodes, chain A→B→C, and D is added with P0=C. The walk from
            // C reaches B, whose upstream A expects port nodes, so the parent port is the one
            // leading to B.
            var oldestSiblingForNewDevice = !deviceInTree.Info.IsDeviceExpectWithPortNodes() ? GetOldestSiblingDevice(deviceInTree) : newDevice;

            int? portNumberInParent = parentDevice.GetPortNumberForAddress(oldestSiblingForNewDevice.Address, isDownstreamPort: true);

            if (portNumberInParent == null)
                throw new Exception($"Error! No port of the \"address {parentDevice.Address} device\" is connected to address {oldestSiblingForNewDevice.Address}");

            // The port node is created only once, so every device reached through the same parent
            // port lands under one PortNode.
            if (parentDevice.GetPortNode(portNumberInParent.Value) == null)
                parentDevice.PortChildren.Add(new PortNode(portNumberInParent.Value, parentDevice));

            parentDevice.GetPortNode(portNumberInParent.Value).DeviceChildren.Add(newDevice);

            AddToDictionary(newDevice);

            RedundancyHandling(newDevice);

            return true;
        }

        private void RedundancyHandling(IDeviceNode device)
        {
            // Only ports 1 to 3 whose expected address is already in the tree are handled, meaning
            // links back to devices added earlier.
            foreach (var portData in device.Info.Port123().Where(p => p.State.ExpectAddress != null && DevicesInTree.ContainsKey(p.State.ExpectAddress.Value)))
                RedundancyHandlingForPort(portData, device);
        }

        private void RedundancyHandlingForPort(PortData portToAncestor, IDeviceNode device)
        {
            IDeviceNode ancestor = DevicesInTree[portToAncestor.State.ExpectAddress.Value];

            // A master ancestor is drawn with a SecondaryNic loopback to itself. Any other
            // ancestor gets a new redundancy end port, and the type is SlavePort. The local
            // function runs only in the non-master case.
            var redundancyLoopbackInfo = new RedundancyLoopbackInfo(
                ancestor.IsMasterNode ? ancestor.NodeDrawingInfo : AddRedundancyEndPortUnderAncestor().NodeDrawingInfo,
                ancestor.IsMasterNode ? RedundancyType.SecondaryNic : RedundancyType.SlavePort,
                portToAncestor.Port);

            // With more than one of ports 1 to 3 expected connected, the loopback sits on its own
            // port node; otherwise it is stored on the device itself.
            if (device.Info.Port123().Where(a => a.State.ExpectConnected).Count() > 1)
            {
                device.PortChildren.Add(new PortNode(portToAncestor.Port, device) { RedundancyLoopbackInfo = redundancyLoopbackInfo });
                return;
            }

            device.RedundancyLoopbackInfo = redundancyLoopbackInfo;

            PortNode AddRedundancyEndPortUnderAncestor()
            {
                int? portNumber = ancestor.GetPortNumberForAddress(device.Address, isDownstreamPort: false);
                if (portNumber == null)
                    throw new Exception($"Error! No port of {ancestor.Address} connected to {device.Address}");

                var targetPort = new PortNode(portNumber.Value, ancestor, isRedundancyEndPort: true);
                ancestor.PortChildren.Add(targetPort);

                return targetPort;
            }
        }

        /// <summary>
        /// Walks upstream until it reaches a device whose upstream device expects port nodes, and
        /// returns that device. GetP0Device throws if the chain breaks.
        /// </summary>
        private IDeviceNode GetOldestSiblingDevice(IDeviceNode device)
        {
            while (true)
            {
                IDeviceNode p0Device = GetP0Device(device.Info);
                if (p0Device.Info.IsDeviceExpectWithPortNodes())
                    return device;

                device = p0Device;
            }
        }

        /// <summary>
        /// Throws when P0 has no expected address or the upstream device is not in the tree,
        /// instead of returning null.
        /// </summary>
        private IDeviceNode GetP0Device(IDeviceInfo dev)
        {
            if (dev.P0.ExpectAddress is null) throw new Exception($"{dev.Address} P0 address is null");
            if (!DevicesInTree.ContainsKey(dev.P0.ExpectAddress.Value)) throw new Exception($"Failed to find the upstream device of {dev.Address} in the existing tree");

            return DevicesInTree[dev.P0.ExpectAddress.Value];
        }
    }
}
