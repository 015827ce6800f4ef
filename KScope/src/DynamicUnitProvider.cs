/*
 * Formats SciChart numeric axis labels so their unit scale follows how much of the axis is
 * visible, not how large each tick value is. Tick labels get a T, B or M suffix once the visible
 * span passes a trillion, billion or million, and smaller spans show grouped digits with up to
 * fifteen decimals. Cursor labels skip the scaling and always show grouped digits with up to five
 * decimals.
 */
using System;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;

namespace KScope
{
    public class DynamicUnitProvider : NumericLabelProvider
    {
        private const double MILLION = 1e6;
        private const double BILLION = 1e9;
        private const double TRILLION = 1e12;

        public override void Init(IAxisCore parentAxis)
        {
            base.Init(parentAxis);
        }
        public override void OnBeginAxisDraw()
        {
        }

        /// <summary>
        /// The suffix depends on the axis span, so every tick on one axis shares a unit. For
        /// example, a span of 2e9 turns the value 3.5e9 into "3.5B". A span of exactly 1e6 fails
        /// the strict "greater than" tests and falls through to the plain format, so 1000000 shows
        /// as "1,000,000".
        /// </summary>
        public override string FormatLabel(IComparable dataValue)
        {
            // The unboxing cast requires the value to be a boxed double and throws
            // InvalidCastException for any other type.
            double currentVal = (double)dataValue;
            double visibleRange = (double)ParentAxis.VisibleRange.Diff;
            if (visibleRange > TRILLION)
            {
                // The plain {0} format adds no digit grouping and keeps full precision, so
                // 1234567890123 over a larger span shows as "1.234567890123T".
                return string.Format("{0}T", currentVal / TRILLION);
            }
            if (visibleRange > BILLION)
            {
                return string.Format("{0}B", currentVal / BILLION);
            }
            if (visibleRange > MILLION)
            {
                return string.Format("{0}M", currentVal / MILLION);
            }
            return string.Format("{0:#,##0.###############}", currentVal);
        }

        public override string FormatCursorLabel(IComparable dataValue)
        {

            double currentVal = (double)dataValue;

            // There is no range test here, so a cursor reading of 1234567.891234 shows as
            // "1,234,567.89123" whatever the zoom level.
            return string.Format("{0:#,##0.#####}", currentVal);
        }

        private static string getFormatByRange(double range)
        {
            if (range > 10000)
            {
                return "{0:#,##0}";
            }
            else if (range > 1000)
            {
                return "{0:#,##0.#}";
            }
            else if (range > 100)
            {
                return "{0:#,##0.##}";
            }
            else if (range > 10)
            {
                return "{0:#,##0.##}";
            }
            else if (range > 1)
            {
                return "{0:#,##0.####}";
            }
            else if (range > 0.1)
            {
                return "{0:#,##0.#####}";
            }
            else if (range > 0.01)
            {
                return "{0:#,##0.######}";
            }
            else if (range > 0.001)
            {
                return "{0:#,##0.#######}";
            }
            else if (range > 0.0001)
            {
                return "{0:#,##0.########}";
            }
            else if (range > 0.00001)
            {
                return "{0:#,##0.#########}";
            }
            else if (range > 0.000001)
            {
                return "{0:#,##0.##########}";
            }
            else if (range > 0.0000001)
            {
                return "{0:#,##0.###########}";
            }
            else if (range > 0.00000001)
            {
                return "{0:#,##0.############}";
            }
            else if (range > 0.000000001)
            {
                return "{0:#,##0.#############}";
            }
            else if (range > 0.0000000001)
            {
                return "{0:#,##0.##############}";
            }

            return "{0:#,##0.###############}";
        }
    }
}
