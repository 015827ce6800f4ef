/*
 * Computes the pixel geometry of the topology tree. GetNodeRect places a node on a grid from its
 * row and column, and the line methods return polyline points that join a node to its upstream
 * node or to a redundancy target. Rows step down by NODE_SPACE_Y and columns step right by
 * NODE_SPACE_X, and port nodes use their own margins and size. Line points are produced lazily, so
 * an unsupported type throws only when the sequence is enumerated. The public constants are shared
 * with the renderer for error icons, line width and margins.
 */
using System.Collections.Generic;
using System.Windows;

namespace DiagnosticTool
{
    public class NodeDrawingUtils
    {
        /// <summary>
        /// Every type other than Port uses the device margins and size. Example: a port at row 2,
        /// column 3 gives X = 23*3 - 2 = 67 and Y = 27*2 + 6 = 60, size 17x15. A device at row 1,
        /// column 1 gives X = 23 - 5 = 18 and Y = 27 + 4 = 31, size 28x23.
        /// </summary>
        public static Rect GetNodeRect(NodeDrawingType type, int row, int column)
        {
            var isPortType = type == NodeDrawingType.Port;

            return new Rect(
                new Point(
                    (NODE_SPACE_X * column) + (isPortType ? PORT_NODE_MARGIN_X : DEVICE_NODE_MARGIN_X) + MASTER_NODE_X_OFFSET,
                    (NODE_SPACE_Y * row) + (isPortType ? PORT_NODE_MARGIN_Y : DEVICE_NODE_MARGIN_Y) + MASTER_NODE_Y_OFFSET),
                isPortType ? PORT_NODE_SIZE : DEVICE_NODE_SIZE);
        }

        /// <summary>
        /// Every branch reaches the device's upper port height, at node.Y plus 7. From a master,
        /// the line drops from 11 right of the master's left edge and then runs right to the
        /// device's left edge. From a port, it drops from the port's horizontal centre. The device
        /// branch is traced at its own case below.
        /// </summary>
        public static IEnumerable<Point> GetUpstreamLineForDevice(Rect node, Rect upstream, NodeDrawingType upstreamType)
        {
            switch (upstreamType)
            {
                case NodeDrawingType.Master:
                    {
                        var startX = upstream.X + PRIMARY_NIC_X_OFFSET;
                        var middleY = node.Y + DEVICE_UPPER_PORT_Y_OFFSET;

                        yield return new Point(startX, upstream.Bottom);
                        yield return new Point(startX, middleY);
                        yield return new Point(node.X, middleY);
                        break;
                    }
                case NodeDrawingType.Device:
                    {
                        // Example: upstream device at (18,31) gives points (18,47), (6,47),
                        // (6,node.Y+7) and (18,node.Y+7). The line ends at the upstream's left x,
                        // not at node.X.
                        var endX = upstream.X;
                        var startY = upstream.Y + DEVICE_LOWER_PORT_Y_OFFSET;
                        var leftX = upstream.X - P0P1_RECT_WIDTH;
                        var endY = node.Y + DEVICE_UPPER_PORT_Y_OFFSET;

                        yield return new Point(endX, startY);
                        yield return new Point(leftX, startY);
                        yield return new Point(leftX, endY);
                        yield return new Point(endX, endY);
                        break;
                    }
                case NodeDrawingType.Port:
                    {
                        var startX = upstream.X + upstream.Width / 2;
                        // This value is a Y coordinate: the device's upper port height.
                        var leftX = node.Y + DEVICE_UPPER_PORT_Y_OFFSET;

                        yield return new Point(startX, upstream.Bottom);
                        yield return new Point(startX, leftX);
                        yield return new Point(node.X, leftX);
                        break;
                    }
                default:
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Runs from the upstream's bottom centre straight down to the port's vertical midpoint,
        /// then right to its left edge. Example: upstream (18,31,28,23) and port (44,60,17,15) give
        /// (32,54), (32,67.5) and (44,67.5).
        /// </summary>
        public static IEnumerable<Point> GetUpstreamLineForPort(Rect node, Rect upstream)
        {
            var startX = upstream.X + (upstream.Width / 2);

            yield return new Point(startX, upstream.Bottom);

            var middleY = node.Y + node.Height / 2;
            yield return new Point(startX, middleY);
            yield return new Point(node.X, middleY);
        }

        /// <summary>
        /// Both branches end on the device's left edge at its lower port height, node.Y plus 16.
        /// SecondaryNic starts at the target's bottom, 5.5 right of its left edge. SlavePort starts
        /// at the target's top centre.
        /// </summary>
        public static IEnumerable<Point> GetRedundancyLineForDevice(Rect node, Rect target, RedundancyType type)
        {
            switch (type)
            {
                case RedundancyType.SecondaryNic:
                    {
                        var startX = target.X + SECONDARY_NIC_X_OFFSET;
                        var middleY = node.Y + DEVICE_LOWER_PORT_Y_OFFSET;

                        yield return new Point(startX, target.Bottom);
                        yield return new Point(startX, middleY);
                        yield return new Point(node.X, middleY);
                        break;
                    }
                case RedundancyType.SlavePort:
                    {
                        var startX = target.X + target.Width / 2;
                        var middleY = node.Y + DEVICE_LOWER_PORT_Y_OFFSET;

                        yield return new Point(startX, target.Y);
                        yield return new Point(startX, middleY);
                        yield return new Point(node.X, middleY);
                        break;
                    }
                default:
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// The line enters the port from below. It runs to PORT_LOWER_OUT_EXTEND under the port,
        /// across to the port's centre, and up to its bottom edge. SlavePort first leaves the
        /// target's right-edge midpoint and steps PORT_RIGHT_IN_EXTEND right before going down.
        /// </summary>
        public static IEnumerable<Point> GetRedundancyLineForPort(Rect node, Rect target, RedundancyType type)
        {
            switch (type)
            {
                case RedundancyType.SecondaryNic:
                    {
                        var startX = target.X + SECONDARY_NIC_X_OFFSET;
                        var middleY = node.Y + node.Height + PORT_LOWER_OUT_EXTEND;
                        var endX = node.X + node.Width / 2;

                        yield return new Point(startX, target.Bottom);
                        yield return new Point(startX, middleY);
                        yield return new Point(endX, middleY);
                        yield return new Point(endX, node.Bottom);
                        break;
                    }

                case RedundancyType.SlavePort:
                    {
                        var startX = target.X + target.Width;
                        var middleY = target.Y + target.Height / 2;
                        var extendedX = startX + PORT_RIGHT_IN_EXTEND;
                        var bottomY = node.Y + node.Height + PORT_LOWER_OUT_EXTEND;
                        var endX = node.X + node.Width / 2;

                        yield return new Point(startX, middleY);
                        yield return new Point(extendedX, middleY);
                        yield return new Point(extendedX, bottomY);
                        yield return new Point(endX, bottomY);
                        yield return new Point(endX, node.Bottom);
                        break;
                    }
                default:
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Built from the const dimensions declared below; because those are compile-time
        /// constants, their position in the class does not matter.
        /// </summary>
        private static readonly Size DEVICE_NODE_SIZE = new Size(DEVICE_NODE_WIDTH, DEVICE_NODE_HEIGHT);
        private static readonly Size PORT_NODE_SIZE = new Size(PORT_NODE_WIDTH, PORT_NODE_HEIGHT);

        private const double DEVICE_NODE_WIDTH = 28.0;
        private const double DEVICE_NODE_HEIGHT = 23.0;
        /// <summary>
        /// A negative margin shifts the node left of its column's grid start.
        /// </summary>
        private const double DEVICE_NODE_MARGIN_X = -5.0;
        private const double DEVICE_NODE_MARGIN_Y = 4.0;
        public const double DEVICE_ERROR_WIDTH = 16.0;
        public const double DEVICE_ERROR_HEIGHT = 16.0;

        /// <summary>
        /// Grid pitch: each column adds 23 to X and each row adds 27 to Y.
        /// </summary>
        private const double NODE_SPACE_X = 23.0;
        public const double NODE_SPACE_Y = 27.0;

        private const double PORT_NODE_WIDTH = 17.0;
        private const double PORT_NODE_HEIGHT = 15.0;
        private const double PORT_NODE_MARGIN_X = -2.0;
        private const double PORT_NODE_MARGIN_Y = 6.0;

        private const double MASTER_NODE_X_OFFSET = 0.0;
        private const double MASTER_NODE_Y_OFFSET = 0.0;
        private const double PRIMARY_NIC_X_OFFSET = 11.0;
        private const double SECONDARY_NIC_X_OFFSET = 5.5;

        /// <summary>
        /// Heights, measured from a device's top edge, where lines attach to its upper and lower
        /// ports.
        /// </summary>
        private const double DEVICE_UPPER_PORT_Y_OFFSET = 7.0;   // 위쪽 포트..
        private const double DEVICE_LOWER_PORT_Y_OFFSET = 16.0;  // 아래쪽 포트..                                                                          

        /// <summary>
        /// Distance below a port's bottom where redundancy lines turn.
        /// </summary>
        public const double PORT_LOWER_OUT_EXTEND = 3.5;
        private const double PORT_RIGHT_IN_EXTEND = 3.5;
        /// <summary>
        /// Horizontal detour to the left used when one device links up to another device.
        /// </summary>
        private const double P0P1_RECT_WIDTH = 12.0;

        public const double LINE_WIDTH = 3d;

        public const double TREE_LEFT_MARGIN = 100;
    }
}
