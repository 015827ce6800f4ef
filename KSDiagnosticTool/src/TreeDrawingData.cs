/*
 * Result of the layout pass: each node's drawing info in visit order, plus device entries keyed by
 * address.
 */
using System.Collections.Generic;


namespace DiagnosticTool
{
    public class TreeDrawingData
    {
        public List<NodeDrawingInfo> NodeDrawingInfos { get; } = new List<NodeDrawingInfo>();

        public Dictionary<ushort, DeviceDrawingInfo> DeviceDrawingInfos { get; } = new Dictionary<ushort, DeviceDrawingInfo>();
    }
}
