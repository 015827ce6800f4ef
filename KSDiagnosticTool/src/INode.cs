using System.Collections.Generic;

namespace DiagnosticTool
{
    /// <summary>
    /// A diagnostic data source, i.e. device or port, which indicate they are
    /// offline or communication problem
    /// </summary>
    public interface IDeviceNode : INodeDrawingInfoOwner, IRedundancyLoopbackNode
    {
        bool IsMasterNode { get; }
        ushort Address { get; }
        IDeviceInfo Info { get; }
        /// <summary>
        /// Null when there is no parent, such as for the master node.
        /// </summary>
        IDeviceNode ParentDevice { get; }
        /// <summary>
        /// The node's ports that lead on to further devices.
        /// </summary>
        List<PortNode> PortChildren { get; }
    }

    public enum NodeType
    {
        Master,
        Device,
        Port,
        /// <summary>
        /// Used when a node has none of the other kinds.
        /// </summary>
        None
    }
}
