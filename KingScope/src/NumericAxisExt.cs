/*
 * Wraps a SciChart NumericAxis and exposes its visible range typed as a DoubleRange, so callers
 * can get and set it without casting.
 */
namespace RennoLix.KINGSTAR.Scope
{
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Data.Model;

    public class NumericAxisExt : INumericAxisExt
    {
        public NumericAxisExt()
        {
            this.InnerAxis = new NumericAxis();
            this.InnerAxis.VisibleRange = new DoubleRange();
        }

        public NumericAxis InnerAxis { get; private set; }

        public DoubleRange VisibleRange
        {
            get
            {
                // The constructor's initial DoubleRange lets this cast succeed until another range
                // type is assigned.
                return (DoubleRange)this.InnerAxis.VisibleRange;
            }

            set
            {
                this.InnerAxis.VisibleRange = value;
            }
        }
    }
}
