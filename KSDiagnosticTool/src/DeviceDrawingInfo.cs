/*
 * Groups one device node's drawing info with the drawing infos of its port nodes so they can be
 * handled as one set.
 */
using System.Collections.Generic;
using System.Linq;

namespace DiagnosticTool
{
    public class DeviceDrawingInfo
    {
        public List<NodeDrawingInfo> Ports { get; } = new List<NodeDrawingInfo>();

        public DeviceDrawingInfo(NodeDrawingInfo device)
        {
            Device = device;
        }

        public NodeDrawingInfo Device { get; }

        /// <summary>
        /// Ports come first and the device last; each read builds a new list.
        /// </summary>
        public List<NodeDrawingInfo> AllDrawingInfoRelatedToThisDevice => Ports.Concat(new[] { Device }).ToList();
    }
}
