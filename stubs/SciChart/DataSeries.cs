// Stands in for the SciChart chart library's data series (SciChart.Charting.Model.DataSeries): X/Y
// (and X/Y/Y1) value lists that keep every point appended, inserted or set, with optional per-point
// metadata. Plain classes, no WPF types; a surface that shows a series is told when it must refit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SciChart.Charting.Visuals;

namespace SciChart.Charting.Model.DataSeries
{
    public enum RangeMode
    {
        None,
        ZoomToFit,
    }

    /// <summary>Data attached to one point of a series.</summary>
    public interface IPointMetadata : INotifyPropertyChanged
    {
        bool IsSelected { get; set; }
    }

    public interface IDataSeries
    {
        string SeriesName { get; set; }

        IList XValues { get; }

        IList YValues { get; }

        int Count { get; }

        /// <summary>The surface that shows this series, if any.</summary>
        ISciChartSurface ParentSurface { get; set; }

        void Clear();

        void InvalidateParentSurface(RangeMode rangeMode, bool hasDataChanged);
    }

    /// <summary>A series whose points each have a second Y value.</summary>
    public interface IXyyDataSeries : IDataSeries
    {
        IList Y1Values { get; }
    }

    public abstract class DataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        protected readonly List<TX> _xValues = new List<TX>();
        protected readonly List<TY> _yValues = new List<TY>();
        protected readonly List<IPointMetadata> _metadata = new List<IPointMetadata>();

        public string SeriesName { get; set; }

        /// <summary>Kept as set; the series does not sort or check the order of its X values.</summary>
        public bool AcceptsUnsortedData { get; set; }

        public IList<TX> XValues => _xValues;

        public IList<TY> YValues => _yValues;

        /// <summary>One entry a point, null where a point was added without metadata.</summary>
        public IList<IPointMetadata> Metadata => _metadata;

        IList IDataSeries.XValues => _xValues;

        IList IDataSeries.YValues => _yValues;

        public int Count => _xValues.Count;

        public ISciChartSurface ParentSurface { get; set; }

        public virtual void Clear()
        {
            _xValues.Clear();
            _yValues.Clear();
            _metadata.Clear();
        }

        public virtual void RemoveAt(int index)
        {
            _xValues.RemoveAt(index);
            _yValues.RemoveAt(index);
            _metadata.RemoveAt(index);
        }

        /// <summary>Asks the surface showing this series to fit its axes to the data.</summary>
        public void InvalidateParentSurface(RangeMode rangeMode, bool hasDataChanged)
        {
            if (rangeMode != RangeMode.None)
            {
                ParentSurface?.ZoomExtents();
            }
        }
    }

    public class XyDataSeries<TX, TY> : DataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
        public void Append(TX x, TY y) => Append(x, y, null);

        public void Append(TX x, TY y, IPointMetadata metadata)
        {
            _xValues.Add(x);
            _yValues.Add(y);
            _metadata.Add(metadata);
        }

        /// <summary>Appends pairs until the shorter sequence ends.</summary>
        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            foreach (var point in x.Zip(y, (px, py) => new { px, py }))
            {
                Append(point.px, point.py);
            }
        }

        public void Insert(int index, TX x, TY y) => Insert(index, x, y, null);

        /// <summary>Sets the Y value of the first point at that X; a series without that X is left as it is.</summary>
        public void Update(TX x, TY y)
        {
            int index = _xValues.IndexOf(x);
            if (index >= 0)
            {
                _yValues[index] = y;
            }
        }

        public void Insert(int index, TX x, TY y, IPointMetadata metadata)
        {
            _xValues.Insert(index, x);
            _yValues.Insert(index, y);
            _metadata.Insert(index, metadata);
        }
    }

    /// <summary>X values with two Y values each, such as the edges of a band.</summary>
    public class XyyDataSeries<TX, TY> : DataSeries<TX, TY>, IXyyDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TY> _y1Values = new List<TY>();

        public IList<TY> Y1Values => _y1Values;

        IList IXyyDataSeries.Y1Values => _y1Values;

        public void Append(TX x, TY y, TY y1)
        {
            _xValues.Add(x);
            _yValues.Add(y);
            _y1Values.Add(y1);
            _metadata.Add(null);
        }

        /// <summary>Appends triples until the shortest sequence ends.</summary>
        public void Append(IEnumerable<TX> x, IEnumerable<TY> y, IEnumerable<TY> y1)
        {
            using (var ex = x.GetEnumerator())
            using (var ey = y.GetEnumerator())
            using (var ey1 = y1.GetEnumerator())
            {
                while (ex.MoveNext() && ey.MoveNext() && ey1.MoveNext())
                {
                    Append(ex.Current, ey.Current, ey1.Current);
                }
            }
        }

        public override void Clear()
        {
            base.Clear();
            _y1Values.Clear();
        }

        public override void RemoveAt(int index)
        {
            base.RemoveAt(index);
            _y1Values.RemoveAt(index);
        }
    }
}
