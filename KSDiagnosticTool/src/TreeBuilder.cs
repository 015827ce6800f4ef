/*
 * Builds the device tree from a flat device list. When more than one device claims the primary NIC
 * on port 0, a first pass groups devices into a main tree and detached subtrees. It then rewires
 * each subtree's first device onto a main-tree device through the virtual port and keeps the
 * master's resulting virtual-port state. A fresh main tree is then built in three passes: online
 * devices, offline devices, then the online devices that failed the first pass. Last, each node's
 * redundancy loopback ports move to the end of its port list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace DiagnosticTool
{
    public class TreeBuilder : ITreeBuilder
    {
        //Port0 is connected to Master
        public MasterNode BuildTree(IList<IDeviceInfo> slaveDevices)
        {
            var p0ConnectedDevices = slaveDevices.Where(d => d.P0.ExpectConnection == ConnectType.PrimaryNic).ToList();
            var masterPVirtualConnectState = new ConnectState();

            // Only the ConnectState from the first pass is kept; the trees built there are
            // discarded.
            if (p0ConnectedDevices.Count() > 1)
            {
                AddIsolatedSubtreesToMainTree(slaveDevices, out var virtualPortConnectState);
                masterPVirtualConnectState = virtualPortConnectState;
            }

            var mainTree = new DeviceTree();
            var masterNode = CreateMasterNode(slaveDevices, mainTree.DevicesInTree);
            // Copies the master's virtual-port wiring from the first pass onto the new master.
            // Without that pass, the state stays at the default None.
            masterNode.Info.PVirtual.SetExpectConnection(masterPVirtualConnectState.ExpectConnection, masterPVirtualConnectState.ExpectAddress);
            mainTree.AddToDictionary(masterNode);

            // Offline devices are added before online devices are retried, so an online device
            // that failed can attach through an offline one added in between.
            var nonOfflineDevices = slaveDevices.Where(a => !a.IsOffline).ToList();
            var nonOfflineDevicesNotAddableToMainGraph = AddToTree(nonOfflineDevices, mainTree, true);

            var offlineDevices = slaveDevices.Where(a => a.IsOffline).ToList();
            AddToTree(offlineDevices, mainTree, false);
            AddToTree(nonOfflineDevicesNotAddableToMainGraph, mainTree, false);

            // Ordering runs only after every node is present, so each port list is final before it
            // is rearranged.
            foreach (var node in mainTree.DevicesInTree.Values)
            {
                MoveRedundancyLoopbackPortsToLast(node.PortChildren);
            }

            return masterNode;
        }

        /// <summary>
        /// Builds the main tree plus one subtree for each extra device that claims the primary NIC.
        /// Then, for any subtree device whose ports 1–3 expect an address found in the main tree,
        /// it links the subtree's first device there. It does this by setting that device's P0 to
        /// the main-tree device and the main-tree device's PVirtual back to it. Port expectations
        /// of 0 match the master, which is how the master's PVirtual gets set.
        /// </summary>
        private static void AddIsolatedSubtreesToMainTree(IList<IDeviceInfo> slaveDevices, out ConnectState masterPVirtualConnectState)
        {
            var deviceTrees = new List<DeviceTree> { new DeviceTree() };

            //Master Node For Main Graph
            var mainTree = deviceTrees[0];
            var masterNode = CreateMasterNode(slaveDevices, mainTree.DevicesInTree);
            mainTree.AddToDictionary(masterNode);
            TryAddToMainOrOneOfTheSubtrees(slaveDevices, deviceTrees);

            foreach (var subtree in deviceTrees.Skip(1))
            {
                // Skip(1) passes over the subtree's master, which AddToDictionary entered first.
                foreach (var device in subtree.DevicesInTree.Values.Skip(1))
                {
                    foreach (var address in device.Info.Port123()
                        .Select(p => p.State.ExpectAddress)
                        .Where(address => address != null)
                        .Select(address => address.Value))
                    {
                        if (mainTree.DevicesInTree.TryGetValue(address, out var upstreamDeviceInMainSubtree))
                        {
                            //Bind subtree to upstream node in main tree
                            var connectedNodeInSubtree = subtree.DevicesInTree.Skip(1).First().Value;

                            // Every match rebinds the same pair of states, so the last matching
                            // address in enumeration order wins.
                            connectedNodeInSubtree.Info.P0.SetExpectConnection(ConnectType.Slave, upstreamDeviceInMainSubtree.Address);
                            upstreamDeviceInMainSubtree.Info.PVirtual.SetExpectConnection(ConnectType.Slave, connectedNodeInSubtree.Address);
                        }
                    }
                }
            }

            masterPVirtualConnectState = masterNode.Info.PVirtual;
        }

        private static MasterNode CreateMasterNode(IList<IDeviceInfo> slaveDevices, Dictionary<ushort, IDeviceNode> devicesInTree)
        {
            var primaryNicAddress = MasterNode.GetPrimaryNicConnectedAddress(slaveDevices);
            var secondaryNicAddress = MasterNode.GetSecondaryNicConnectedAddress(slaveDevices);
            var masterNode = new MasterNode(primaryNicAddress, secondaryNicAddress, devicesInTree);

            return masterNode;
        }

        /// <summary>
        /// Each device goes into a new subtree or into the first tree that accepts it. A device no
        /// tree accepts is left out of this pass.
        /// </summary>
        private static void TryAddToMainOrOneOfTheSubtrees(IList<IDeviceInfo> devices, List<DeviceTree> deviceTrees)
        {
            // True only when the main tree already has its primary-NIC device, so a second online
            // claimant starts its own subtree.
            bool IsOnlineButP0NeverConnected(IDeviceInfo device)
            {
                var mainTree = deviceTrees[0];
                return !device.IsOffline
                    && device.P0.ExpectConnection == ConnectType.PrimaryNic
                    && mainTree.AlreadyContainsDeviceConnectedToPrimaryNic;
            }

            foreach (var device in devices)
            {
                if (IsOnlineButP0NeverConnected(device))
                {
                    var tree = new DeviceTree();
                    // The subtree's master expects this device on port 1 and has no secondary NIC.
                    // The device address must be non-zero, because the ushort ConnectState
                    // overload rejects 0.
                    var masterNode = new MasterNode(device.Address, default, tree.DevicesInTree);
                    tree.AddToDictionary(masterNode);
                    tree.AddToTree(device);
                    deviceTrees.Add(tree);
                }
                else
                {
                    // Trees are tried in creation order, so the main tree always gets first
                    // chance.
                    foreach (var deviceTree in deviceTrees)
                    {
                        var isAddedToTheSubTree = deviceTree.AddToTree(device);
                        if (isAddedToTheSubTree)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Failed devices are collected only when returnNonAddableDevices is true; otherwise the
        /// returned list stays empty.
        /// </summary>
        private static List<IDeviceInfo> AddToTree(IList<IDeviceInfo> devices, DeviceTree tree, bool returnNonAddableDevices)
        {
            var devicesNotAddableToTheGraph = new List<IDeviceInfo>();

            foreach (var device in devices)
            {
                var success = tree.AddToTree(device);
                if (returnNonAddableDevices && !success)
                {
                    devicesNotAddableToTheGraph.Add(device);
                }
            }

            return devicesNotAddableToTheGraph;
        }

        /// <summary>
        /// Moves SlavePort loopback ports and then SecondaryNic ports to the end, each group
        /// keeping its relative order. For example, ports [1, 2 (SecondaryNic), 3 (SlavePort)]
        /// become [1, 3, 2].
        /// </summary>
        private static void MoveRedundancyLoopbackPortsToLast(List<PortNode> portList)
        {
            var secondaryNicPortNodes = portList
                .Where(a => a.RedundancyLoopbackInfo.RedundancyType == RedundancyType.SecondaryNic)
                .ToList();

            // Both sources are materialized lists, so removing and re-adding items inside the loop
            // does not disturb the enumeration. Union keeps each port node only once.
            foreach (var portNode in portList.Where(a => a.RedundancyLoopbackInfo.RedundancyType == RedundancyType.SlavePort).ToList().Union(secondaryNicPortNodes))
            {
                portList.Remove(portNode);
                portList.Add(portNode);
            }
        }
    }
}
