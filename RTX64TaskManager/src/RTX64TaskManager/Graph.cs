using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RTX64TaskManager
{
    /// <summary>
    /// CPU history graph of one core: the samples of TabulaList (percent, newest first) drawn as a
    /// filled area from right to left, one step per sample, over MaxSamples steps.
    /// </summary>
    public class Graph : FrameworkElement
    {
        private const int MaxSamples = 60;
        private List<double> _tabulaList = new List<double>();
        private double _tabulaData;

        public Brush Fill { get; set; } = Brushes.LightBlue;

        public Brush Stroke { get; set; } = Brushes.Blue;

        /// <summary>Draws a 10 x 10 grid behind the samples.</summary>
        public bool DrawGrid { get; set; }

        /// <summary>The samples, newest first; the list is shared with its producer and only read here.</summary>
        public List<double> TabulaList
        {
            get => _tabulaList;
            set
            {
                _tabulaList = value ?? new List<double>();
                InvalidateVisual();
            }
        }

        /// <summary>The latest sample; setting it redraws the graph.</summary>
        public double TabulaData
        {
            get => _tabulaData;
            set
            {
                _tabulaData = value;
                InvalidateVisual();
            }
        }

        /// <summary>Detaches the samples, leaving an empty graph.</summary>
        public void ResetData()
        {
            _tabulaData = 0;
            TabulaList = null;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = ActualWidth, height = ActualHeight;
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, width, height));
            var pen = new Pen(Stroke, 1);
            if (DrawGrid)
            {
                var gridPen = new Pen(Brushes.LightGray, 0.5);
                for (var i = 1; i < 10; i++)
                {
                    drawingContext.DrawLine(gridPen, new Point(width * i / 10, 0), new Point(width * i / 10, height));
                    drawingContext.DrawLine(gridPen, new Point(0, height * i / 10), new Point(width, height * i / 10));
                }
            }

            var samples = _tabulaList.ToArray();
            if (samples.Length == 0)
                return;
            var step = width / (MaxSamples - 1);
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(new Point(width, height), true, true);
                var count = System.Math.Min(samples.Length, MaxSamples);
                for (var i = 0; i < count; i++)
                {
                    var value = System.Math.Max(0, System.Math.Min(samples[i], 100));
                    context.LineTo(new Point(width - i * step, height - value * height / 100), true, false);
                }
                context.LineTo(new Point(width - (count - 1) * step, height), true, false);
            }
            geometry.Freeze();
            drawingContext.DrawGeometry(Fill, pen, geometry);
        }
    }
}
