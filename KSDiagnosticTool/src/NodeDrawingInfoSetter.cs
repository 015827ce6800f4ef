/*
 * Prepares a topology tree for drawing in three steps whose order matters. The structure step
 * returns the TreeDrawingData. The line step then walks the tree and builds upstream and
 * redundancy line geometry from each node's NodeRect and its upstream node's NodeRect. The state
 * step walks the same tree and writes EtherCAT state, text and errors, and sets IsConnected on the
 * lines the line step created. TreeManager reuses only the state step on cycles without topology
 * change.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;
using System;
using System.Linq;
using System.Windows;

namespace DiagnosticTool
{
    public static class NodeDrawingInfoSetter
    {
        public static TreeDrawingData SetDrawingInfo(MasterNode masterNode, MasterInfo masterInfo)
        {
            TreeDrawingData treeDrawingData = NodeStructureInfoForDrawingSetter.SetNodeStructureInfoForDrawing(masterNode);

            // Must run before the state step. That step sets IsConnected on port upstream lines
            // without a null check, and only this step assigns them.
            NodeLineForDrawingSetter.SetNodeLineInfo(masterNode);

            NodeStateForDrawingSetter.SetNodeAndLineStateForDrawing(masterNode, masterInfo);

            return treeDrawingData;
        }
    }

    /// <summary>
    /// Both passes walk the tree depth-first, from master to devices to ports to devices, through
    /// mutual recursion between VisitDevice and VisitPort.
    /// </summary>
    public static class NodeStateForDrawingSetter
    {
        public static void SetNodeAndLineStateForDrawing(MasterNode masterNode, MasterInfo masterInfo)
        {
            masterNode.NodeDrawingInfo.EthercatState = masterInfo.State;

            masterNode.NodeDrawingInfo.NodeTextInfo.Name = LAN.KS_ECAT_MASTER;
            masterNode.NodeDrawingInfo.NodeTextInfo.Type = NodeType.Master;
            masterNode.NodeDrawingInfo.NodeTextInfo.Errors = masterInfo.HasFrameLost ? LAN.FRAME_LOST : "";

            foreach (DeviceNode device in masterNode.DeviceChildren)
            {
                VisitDevice(device);
            }
        }

        static void VisitDevice(DeviceNode device)
        {
            device.NodeDrawingInfo.EthercatState = device.Info.Details.State;
            device.NodeDrawingInfo.NodeTextInfo.SlaveIndex = device.Info.Details.SlaveIndex;
            device.NodeDrawingInfo.NodeTextInfo.Address = device.Address;
            // Device names can carry trailing spaces, which are stripped here for display.
            device.NodeDrawingInfo.NodeTextInfo.Name = device.Info.Details.Name.TrimEnd(' ');
            device.NodeDrawingInfo.NodeTextInfo.State = device.Info.Details.State.ToTranslation();
            device.NodeDrawingInfo.NodeTextInfo.Errors = device.Info.Details.GetErrors();
            device.NodeDrawingInfo.NodeTextInfo.Type = NodeType.Device;

            // The upstream line is null for the device that the line step skips, the one on the
            // master's virtual port, so the check is required.
            if(device.NodeDrawingInfo.UpStreamLine != null)
            {
                device.NodeDrawingInfo.UpStreamLine.IsConnected = device.Info.P0.IsCurrentlyConnected;
            }

            if (device.NodeDrawingInfo.RedundancyLine != null)
            {
                // A redundancy line exists only when the line step found a redundancy type. Its
                // connection state comes from the port named by RedundancyLoopbackInfo.PortNumber,
                // not from P0.
                device.NodeDrawingInfo.RedundancyLine.IsConnected = device.Info.GetPort(device.RedundancyLoopbackInfo.PortNumber).IsCurrentlyConnected;
            }

            foreach (PortNode port in device.PortChildren)
            {
                VisitPort(port);
            }
        }
        
        static void VisitPort(PortNode port)
        {
            port.NodeDrawingInfo.NodeTextInfo.Name = port.PortNumber.ToString();
            port.NodeDrawingInfo.NodeTextInfo.Type = NodeType.Port;
            port.NodeDrawingInfo.NodeTextInfo.OwnerDevice = port.OwnerDevice.Address;
            // A port's upstream line counts as connected whenever its owning device is not
            // offline, regardless of link state.
            port.NodeDrawingInfo.UpStreamLine.IsConnected = !port.OwnerDevice.Info.IsOffline;

            if (port.NodeDrawingInfo.RedundancyLine != null)
            {
                port.NodeDrawingInfo.RedundancyLine.IsConnected = port.OwnerDevice.Info.GetPort(port.RedundancyLoopbackInfo.PortNumber).IsCurrentlyConnected;
            }

            foreach (DeviceNode device in port.DeviceChildren)
            {
                VisitDevice(device);
            }
        }
    }

    public static class NodeLineForDrawingSetter
    {
        public static void SetNodeLineInfo(MasterNode masterNode)
        {

            foreach (DeviceNode device in masterNode.DeviceChildren)
            {
                VisitDevice(device);
            }
        }

        static void VisitDevice(DeviceNode device)
        {
            // A device hanging directly off the master, at the address the master's virtual port
            // expects, gets no upstream line here. Every other device gets one built from its
            // upstream node.
            if(device.ParentDevice?.IsMasterNode == true && device.ParentDevice?.Info.PVirtual.ExpectAddress == device.Address)
            {
                //Master line
            }
            else
            {
                device.NodeDrawingInfo.UpStreamLine = GetDeviceUpstreamLine(device);
            }

            // This is null when the device has no redundancy, which is why the state step
            // null-checks it. The second LineDrawingInfo argument is true for redundancy lines and
            // false for upstream lines.
            device.NodeDrawingInfo.RedundancyLine = GetDeviceRedundancyLine(device);

            foreach (PortNode port in device.PortChildren)
            {
                VisitPort(port);
            }
        }

        static LineDrawingInfo GetDeviceUpstreamLine(DeviceNode device)
        {
            return new LineDrawingInfo(NodeDrawingUtils.GetUpstreamLineForDevice(device.NodeDrawingInfo.NodeRect, device.NodeDrawingInfo.UpstreamNode.NodeRect, device.NodeDrawingInfo.UpstreamNode.Type).ToList(), false);
        }

        static LineDrawingInfo GetDeviceRedundancyLine(DeviceNode device)
        {
            if(device.RedundancyLoopbackInfo.RedundancyType == RedundancyType.None)
            {
                return null;
            }

            return new LineDrawingInfo(NodeDrawingUtils.GetRedundancyLineForDevice(device.NodeDrawingInfo.NodeRect, device.RedundancyLoopbackInfo.RedundancyNodeExpectConnect.NodeRect, device.RedundancyLoopbackInfo.RedundancyType).ToList(), true);
        }

        static void VisitPort(PortNode port)
        {
            // Every port is given an upstream line, which the state step relies on.
            port.NodeDrawingInfo.UpStreamLine = GetPortUpstreamLine(port);
            port.NodeDrawingInfo.RedundancyLine = GetPortRedundancyLine(port);

            foreach (DeviceNode device in port.DeviceChildren)
            {
                VisitDevice(device);
            }
        }

        static LineDrawingInfo GetPortUpstreamLine(PortNode port)
        {
            return new LineDrawingInfo(NodeDrawingUtils.GetUpstreamLineForPort(port.NodeDrawingInfo.NodeRect, port.NodeDrawingInfo.UpstreamNode.NodeRect).ToList(), false);
        }

        static LineDrawingInfo GetPortRedundancyLine(PortNode port)
        {
            if(port.RedundancyLoopbackInfo.RedundancyType == RedundancyType.None)
            {
                return null;
            }

            return new LineDrawingInfo(NodeDrawingUtils.GetRedundancyLineForPort(port.NodeDrawingInfo.NodeRect, port.RedundancyLoopbackInfo.RedundancyNodeExpectConnect.NodeRect, port.RedundancyLoopbackInfo.RedundancyType).ToList(), true);
        }
    }
}
