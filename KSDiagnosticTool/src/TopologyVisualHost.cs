/*
 * Renders the topology tree as a WPF element that owns one DrawingVisual per node. DrawTree clears
 * the visuals, then draws the master followed by each device and port depth first, so the visual
 * indexes follow visit order. UpdateNode redraws one node in place by using its Row as the index
 * into that collection. This lines up only while rows were assigned in the same order as this
 * traversal. Brushes, pens and images are created once in the constructor and shared by all
 * drawing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RennoLix.KINGSTAR.Base;

namespace DiagnosticTool
{
    public class TopologyVisualHost : FrameworkElement, ITopologyVisualHost
    {
        #region Public Methods

        public void DrawTree(MasterNode masterNode)
        {
            _visuals.Clear();

            // A null master leaves the host empty after clearing.
            if (masterNode == null)
                return;

            DrawNode(masterNode.NodeDrawingInfo);
            
            foreach (var childDevice in masterNode.DeviceChildren)
                VisitDevice(childDevice);
        }

        private void VisitDevice(DeviceNode device)
        {
            DrawNode(device.NodeDrawingInfo);

            foreach (var childPort in device.PortChildren)
                VisitPort(childPort);
        }

        private void VisitPort(PortNode port)
        {
            DrawNode(port.NodeDrawingInfo);

            foreach (var childDevice in port.DeviceChildren)
                VisitDevice(childDevice);
        }

        /// <summary>
        /// A visual is added even for a hidden node, so each node keeps exactly one index.
        /// </summary>
        private void DrawNode(NodeDrawingInfo nodeDrawingInfo)
        {
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                DrawTreeNode(nodeDrawingInfo, context);
            }

            _visuals.Add(visual);
        }

        /// <summary>
        /// Calling RenderOpen again replaces the visual's previous content. This throws if Row is
        /// outside the collection, for example before DrawTree has run.
        /// </summary>
        public void UpdateNode(NodeDrawingInfo nodeDrawingInfo)
        {
            using (var context = ((DrawingVisual)_visuals[nodeDrawingInfo.Row]).RenderOpen())
            {
                DrawTreeNode(nodeDrawingInfo, context);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A hidden node draws nothing. Ports draw the port image, and other nodes draw a rectangle
        /// coloured by EtherCAT state.
        /// </summary>
        private void DrawTreeNode(NodeDrawingInfo info, DrawingContext drawingContext)
        {
            if (!info.IsVisible)
                return;

            if (info.Type == NodeDrawingType.Port)
                drawingContext.DrawImage(_portImage, info.NodeRect);
            else
                drawingContext.DrawRectangle(GetBrush(info.EthercatState), pen: null, info.NodeRect);

            // The icon is centred on the node. Example: a 28x23 device offsets the 16x16 icon by 6
            // in X and 3.5 in Y.
            if (!string.IsNullOrEmpty(info.NodeTextInfo.Errors))
            {
                var errorRect = new Rect(
                    info.NodeRect.X + (info.NodeRect.Width - NodeDrawingUtils.DEVICE_ERROR_WIDTH) / 2,
                    info.NodeRect.Y + (info.NodeRect.Height - NodeDrawingUtils.DEVICE_ERROR_HEIGHT) / 2,
                    NodeDrawingUtils.DEVICE_ERROR_WIDTH,
                    NodeDrawingUtils.DEVICE_ERROR_HEIGHT);

                drawingContext.DrawImage(_errorImage, errorRect);
            }

            foreach (var line in info.Lines)
            {
                var geometry = new StreamGeometry();

                using (var context = geometry.Open())
                {
                    // Each line becomes an open, unfilled polyline that starts at its first point,
                    // so Points needs at least one entry.
                    context.BeginFigure(line.Points[0], false, false);
                    context.PolyLineTo(line.Points.Skip(1).ToArray(), isStroked: true, isSmoothJoin: false);
                }

                // Connected lines are orange and disconnected ones gray, both at LINE_WIDTH.
                drawingContext.DrawGeometry(brush: null, pen: line.IsConnected ? _connectedLinePen : _disconnectedLinePen, geometry);
            }
        }

        /// <summary>
        /// ecatUnknown and any unlisted value fall back to the grey offline brush.
        /// </summary>
        private Brush GetBrush(EthercatState ethercatState)
        {
            switch (ethercatState)
            {
                case EthercatState.ecatOP: return _opBrush;
                case EthercatState.ecatSafeOP: return _safeOpBrush;
                case EthercatState.ecatPreOP: return _preOpBrush;
                case EthercatState.ecatBoot: return _bootBrush;
                case EthercatState.ecatInit: return _initBrush;
                case EthercatState.ecatUnknown:
                default:
                    return _offlineBrush;
            }
        }

        #endregion

        #region VisualCollection

        /// <summary>
        /// These overrides expose the visuals to WPF for rendering and hit testing.
        /// </summary>
        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        #endregion

        #region Constructor

        public TopologyVisualHost()
        {
            // Passing this as the parent makes each added visual a child of the element.
            _visuals = new VisualCollection(this);

            _opBrush = new SolidColorBrush(Color.FromRgb(0x54, 0x82, 0x35));
            _safeOpBrush = new SolidColorBrush(Color.FromRgb(0x70, 0x30, 0xA0));
            _preOpBrush = new SolidColorBrush(Color.FromRgb(0x00, 0x70, 0xc0));
            _bootBrush = new SolidColorBrush(Color.FromRgb(0x84, 0x3C, 0x0C));
            _initBrush = new SolidColorBrush(Color.FromRgb(0xC5, 0x5A, 0x11));
            _offlineBrush = new SolidColorBrush(Color.FromRgb(0x7F, 0x7F, 0x7F));
            // Freezing makes the brushes read-only, so they can be shared across threads.
            _opBrush.Freeze();
            _safeOpBrush.Freeze();
            _preOpBrush.Freeze();
            _bootBrush.Freeze();
            _initBrush.Freeze();
            _offlineBrush.Freeze();

            _connectedLinePen = new Pen(new SolidColorBrush(Color.FromRgb(0xFD, 0xA0, 0x00)), NodeDrawingUtils.LINE_WIDTH) { LineJoin = PenLineJoin.Miter };
            _disconnectedLinePen = new Pen(Brushes.Gray, NodeDrawingUtils.LINE_WIDTH) { LineJoin = PenLineJoin.Miter };
            _connectedLinePen.Freeze();

            // Loads the images from the application's resources through pack URIs.
            _portImage = new BitmapImage(
                new System.Uri("pack://application:,,,/KSDiagnosticTool;component/Images/port_16x16.png"));
            _portImage.Freeze();
            _errorImage = new BitmapImage(
                new System.Uri("pack://application:,,,/KSDiagnosticTool;component/Images/warning_17x15.png"));
            _errorImage.Freeze();
        }

        private readonly VisualCollection _visuals;
        private readonly Brush _opBrush;
        private readonly Brush _safeOpBrush;
        private readonly Brush _preOpBrush;
        private readonly Brush _bootBrush;
        private readonly Brush _initBrush;
        private readonly Brush _offlineBrush;
        private readonly Pen _connectedLinePen;
        private readonly Pen _disconnectedLinePen;
        private readonly ImageSource _portImage;
        private readonly ImageSource _errorImage;

        #endregion
    }
}
