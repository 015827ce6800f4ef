// Stands in for the SciChart chart library's data model (SciChart.Data.Model, SciChart.Core.Framework):
// value ranges and the update-suspension contract. Plain classes, no WPF types.
using System;

namespace SciChart.Data.Model
{
    /// <summary>A range of axis values, read without knowing the value type.</summary>
    public interface IRange
    {
        IComparable Min { get; }
        IComparable Max { get; }
        IComparable Diff { get; }
    }

    public abstract class Range<T> : IRange where T : IComparable
    {
        protected Range()
        {
        }

        protected Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; set; }

        public T Max { get; set; }

        public abstract T Diff { get; }

        IComparable IRange.Min => Min;

        IComparable IRange.Max => Max;

        IComparable IRange.Diff => Diff;

        public override string ToString() => $"{Min}..{Max}";
    }

    public class DoubleRange : Range<double>
    {
        public DoubleRange()
        {
        }

        public DoubleRange(double min, double max) : base(min, max)
        {
        }

        public override double Diff => Max - Min;
    }
}

namespace SciChart.Core.Framework
{
    /// <summary>A token that resumes updates when disposed.</summary>
    public interface IUpdateSuspender : IDisposable
    {
    }

    /// <summary>Something whose redraws can be held back while several changes are made.</summary>
    public interface ISuspendable
    {
        IUpdateSuspender SuspendUpdates();
    }

    /// <summary>Resumes its owner once, on the first Dispose.</summary>
    internal sealed class UpdateSuspender : IUpdateSuspender
    {
        private readonly Action _resume;
        private bool _disposed;

        public UpdateSuspender(Action resume)
        {
            _resume = resume;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _resume();
        }
    }
}
