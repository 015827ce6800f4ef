/*
 * Walks the master, device and port tree depth first. It gives each node's drawing info a row,
 * column, type, rectangle and upstream link, and collects them into a TreeDrawingData. Rows come
 * from one counter that is incremented for each device and port, so every visited node gets its
 * own row in visit order, with the master at row 0. Columns grow by one for each level below the
 * parent. Port1Devices are laid out before PortVirtualDevices, and the second group continues the
 * same count.
 */
using System.Linq;

namespace DiagnosticTool
{
    public static class NodeStructureInfoForDrawingSetter
    {
        public static TreeDrawingData SetNodeStructureInfoForDrawing(MasterNode masterNode)
        {
            int visitSequence = 0;
            var treeDrawingData = new TreeDrawingData();

            treeDrawingData.NodeDrawingInfos.Add(masterNode.NodeDrawingInfo);
            // Keyed by address; Add throws if two devices, the master included, share an address.
            treeDrawingData.DeviceDrawingInfos.Add(masterNode.Address, new DeviceDrawingInfo(masterNode.NodeDrawingInfo));
            masterNode.NodeDrawingInfo.Row = visitSequence;
            masterNode.NodeDrawingInfo.Column = 0;
            masterNode.NodeDrawingInfo.Type = NodeDrawingType.Master;
            masterNode.NodeDrawingInfo.NodeRect = NodeDrawingUtils.GetNodeRect(masterNode.NodeDrawingInfo.Type, masterNode.NodeDrawingInfo.Row, masterNode.NodeDrawingInfo.Column);
            masterNode.NodeDrawingInfo.NodeTextInfo.SetNameLeftMargin(masterNode.NodeDrawingInfo.NodeRect);

            // The counter returned for the first group seeds the second, so the virtual devices
            // are placed below everything in the first group.
            visitSequence = SetUpstreamNode(masterNode, masterNode.Port1Devices, visitSequence, treeDrawingData);
            SetUpstreamNode(masterNode, masterNode.PortVirtualDevices, visitSequence, treeDrawingData);

            return treeDrawingData;
        }

        /// <summary>
        /// Chains siblings: each device takes the previous device as its upstream, and the first
        /// takes the master. All of them sit one column right of the master.
        /// </summary>
        private static int SetUpstreamNode(MasterNode masterNode, System.Collections.Generic.List<DeviceNode> childrenDevices, int visitSequence, TreeDrawingData treeDrawingData)
        {
            var upstreamNodeInfo = masterNode.NodeDrawingInfo;

            foreach (var child in childrenDevices)
            {
                child.NodeDrawingInfo.UpstreamNode = upstreamNodeInfo;
                VisitDevice(child, masterNode.NodeDrawingInfo.Column, ref visitSequence, treeDrawingData);
                upstreamNodeInfo = child.NodeDrawingInfo;
            }

            return visitSequence;
        }

        /// <summary>
        /// visitSequence is passed by ref so that rows used inside the port subtrees carry back to
        /// the caller.
        /// </summary>
        private static void VisitDevice(DeviceNode device, int parentColumn, ref int visitSequence, TreeDrawingData treeDrawingData)
        {
            visitSequence++;
            treeDrawingData.NodeDrawingInfos.Add(device.NodeDrawingInfo);
            treeDrawingData.DeviceDrawingInfos.Add(device.Address, new DeviceDrawingInfo(device.NodeDrawingInfo));

            device.NodeDrawingInfo.Row = visitSequence;
            device.NodeDrawingInfo.Column = parentColumn + 1;
            device.NodeDrawingInfo.Type = NodeDrawingType.Device;
            device.NodeDrawingInfo.NodeRect = NodeDrawingUtils.GetNodeRect(device.NodeDrawingInfo.Type, device.NodeDrawingInfo.Row, device.NodeDrawingInfo.Column);
            device.NodeDrawingInfo.NodeTextInfo.SetNameLeftMargin(device.NodeDrawingInfo.NodeRect);

            // Only the final port is flagged; a device with no ports flags nothing.
            if (device.PortChildren.Any())
                device.PortChildren.Last().NodeDrawingInfo.IsTheLastPortOfTheDevice = true;

            var upstreamNodeInfo = device.NodeDrawingInfo;

            // Unlike sibling devices, every port links directly to its device.
            foreach (var child in device.PortChildren)
            {
                child.NodeDrawingInfo.UpstreamNode = upstreamNodeInfo;
                
                VisitPort(child, device.NodeDrawingInfo.Column, ref visitSequence, treeDrawingData);
                // The entry for this address was added at the start of this method, so the lookup
                // finds it.
                treeDrawingData.DeviceDrawingInfos[device.Address].Ports.Add(child.NodeDrawingInfo);
            }
        }

        private static void VisitPort(PortNode port, int parentColumn, ref int visitSequence, TreeDrawingData treeDrawingData)
        {
            visitSequence++;
            treeDrawingData.NodeDrawingInfos.Add(port.NodeDrawingInfo);

            // Port number 1000 hides the node, but it still takes a row and a rectangle.
            port.NodeDrawingInfo.IsVisible = port.NodeDrawingInfo.IsVisible = port.PortNumber != 1000 ;

            port.NodeDrawingInfo.Row = visitSequence;
            port.NodeDrawingInfo.Column = parentColumn + 1;
            port.NodeDrawingInfo.Type = NodeDrawingType.Port;
            port.NodeDrawingInfo.NodeRect = NodeDrawingUtils.GetNodeRect(port.NodeDrawingInfo.Type, port.NodeDrawingInfo.Row, port.NodeDrawingInfo.Column);
            port.NodeDrawingInfo.NodeTextInfo.SetNameLeftMargin(port.NodeDrawingInfo.NodeRect);

            port.NodeDrawingInfo.IsRedundancyEndPort = port.IsRedundancyEndPort;

            var upstreamNodeInfo = port.NodeDrawingInfo;

            // Devices below a port chain the same way as under the master, each taking the
            // previous one as upstream.
            foreach (var child in port.DeviceChildren)
            {
                child.NodeDrawingInfo.UpstreamNode = upstreamNodeInfo;
                VisitDevice(child, port.NodeDrawingInfo.Column, ref visitSequence, treeDrawingData);
                upstreamNodeInfo = child.NodeDrawingInfo;
            }
        }
    }
}
