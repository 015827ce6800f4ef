using System;
using System.Globalization;
using System.Windows;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The chart's drag pan: between a button's press and release, the x-axis and the y-axes of
    /// the chart's zoom/pan target follow the mouse.
    /// </summary>
    public class ZoomPanModifierExt : ZoomPanModifier
    {
        private Point? _lastPoint;

        /// <summary>
        /// The chart whose axes are panned; the main window sets it once loaded.
        /// </summary>
        public ISciChartVM Chart { get; set; }

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            _lastPoint = e.MousePoint;
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            if (_lastPoint == null)
            {
                return;
            }
            pan(Chart.XAxis, _lastPoint.Value.X, e.MousePoint.X);
            foreach (var axis in Chart.ZoomPanYAxes)
            {
                pan(axis, _lastPoint.Value.Y, e.MousePoint.Y);
            }
            _lastPoint = e.MousePoint;
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            _lastPoint = null;
        }

        /// <summary>
        /// Shifts the axis's range so the value under fromPixel comes under toPixel.
        /// </summary>
        private static void pan(IAxis axis, double fromPixel, double toPixel)
        {
            var calculator = axis.GetCurrentCoordinateCalculator();
            var shift = calculator.GetDataValue(fromPixel) - calculator.GetDataValue(toPixel);
            var min = Convert.ToDouble(axis.VisibleRange.Min, CultureInfo.InvariantCulture);
            var max = Convert.ToDouble(axis.VisibleRange.Max, CultureInfo.InvariantCulture);
            axis.VisibleRange = new DoubleRange(min + shift, max + shift);
        }
    }
}
