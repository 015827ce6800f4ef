using System;
using System.Globalization;
using SciChart.Charting;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The chart's wheel zoom, whose direction the sidebar's zoom buttons set. Each notch away from
    /// the user narrows the ranges by ZOOM_PER_NOTCH about the mouse, each notch towards widens
    /// them: the x-axis, and the y-axes of the chart's zoom/pan target.
    /// </summary>
    public class MouseWheelZoomModifierExt : MouseWheelZoomModifier
    {
        public const double ZOOM_PER_NOTCH = 0.1;

        /// <summary>
        /// The chart whose axes are zoomed; the main window sets it once loaded.
        /// </summary>
        public ISciChartVM Chart { get; set; }

        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            var factor = Math.Pow(1 - ZOOM_PER_NOTCH, e.Delta / 120.0);
            if (XyDirection != XyDirection.YDirection)
            {
                zoom(Chart.XAxis, e.MousePoint.X, factor);
            }
            if (XyDirection != XyDirection.XDirection)
            {
                foreach (var axis in Chart.ZoomPanYAxes)
                {
                    zoom(axis, e.MousePoint.Y, factor);
                }
            }
        }

        /// <summary>
        /// Scales the axis's range by factor, keeping the value under the pixel in place.
        /// </summary>
        private static void zoom(IAxis axis, double pixel, double factor)
        {
            var at = axis.GetCurrentCoordinateCalculator().GetDataValue(pixel);
            var min = Convert.ToDouble(axis.VisibleRange.Min, CultureInfo.InvariantCulture);
            var max = Convert.ToDouble(axis.VisibleRange.Max, CultureInfo.InvariantCulture);
            axis.VisibleRange = new DoubleRange(at - (at - min) * factor, at + (max - at) * factor);
        }
    }
}
