/*
 * Checks that DynamicUnitProvider picks its label suffix from the span of the axis it was
 * initialised with, not from the value, and that the cursor label for the same value has no "B" in
 * it.
 */
using System.Globalization;
using System.Threading;
using KScope;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using Xunit;

namespace KScope.Tests
{
    // The scope axes' labels: the suffix follows the axis' visible range, not the value.
    public class DynamicUnitProviderTests
    {
        /// <summary>
        /// Bare IAxisCore implementation carrying only a title and the visible range that the
        /// provider is initialised from.
        /// </summary>
        private class Axis : IAxisCore
        {
            public string AxisTitle { get; set; }

            public IRange VisibleRange { get; set; }
        }

        [Theory]
        [InlineData(5e12, 2.5e12, "2.5T")]
        [InlineData(5e9, 2.5e9, "2.5B")]
        [InlineData(2e6, 1.5e6, "1.5M")]
        [InlineData(1e6, 1234.5, "1,234.5")]
        public void TheVisibleRangeChoosesTheSuffix(double range, double value, string label)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes "," as the group separator and "." as the decimal point
            // in the expected labels; the saved culture is put back in finally so later tests on
            // this thread keep theirs.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var provider = new DynamicUnitProvider();
                provider.Init(new Axis { VisibleRange = new DoubleRange(0, range) });

                Assert.Equal(label, provider.FormatLabel(value));
                Assert.DoesNotContain("B", provider.FormatCursorLabel(value));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
