// Stands in for the SciChart chart library's axes (SciChart.Charting.Visuals.Axes and its label
// providers, SciChart.Charting.Numerics.CoordinateCalculators): the axis settings the XAML and code
// set, the visible range with its change event, and a linear mapping between data values and
// pixels of the surface. No tick or label is drawn.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.Events;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    public enum AutoRange
    {
        Once,
        Always,
        Never,
    }

    /// <summary>
    /// The enum here has only Default, Left and Right, while SciChart's also has Top and Bottom.
    /// </summary>
    public enum AxisAlignment
    {
        Default,
        Left,
        Right,
    }

    public interface IAxisParams
    {
        IRange VisibleRange { get; set; }
    }

    public interface IAxisCore : IAxisParams
    {
        string AxisTitle { get; set; }
    }

    public interface IAxis : IAxisCore
    {
        string Id { get; set; }

        bool IsXAxis { get; }

        AxisAlignment AxisAlignment { get; set; }

        AutoRange AutoRange { get; set; }

        Brush TickTextBrush { get; set; }

        ILabelProvider LabelProvider { get; set; }

        event EventHandler<VisibleRangeChangedEventArgs> VisibleRangeChanged;

        ICoordinateCalculator<double> GetCurrentCoordinateCalculator();
    }

    public abstract class AxisBase : Control, IAxis
    {
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register(nameof(Id), typeof(string), typeof(AxisBase));

        public static readonly DependencyProperty VisibleRangeProperty =
            DependencyProperty.Register(nameof(VisibleRange), typeof(IRange), typeof(AxisBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((AxisBase)d).VisibleRangeChanged?.Invoke(d, new VisibleRangeChangedEventArgs((IRange)e.NewValue))));

        public static readonly DependencyProperty AutoRangeProperty =
            DependencyProperty.Register(nameof(AutoRange), typeof(AutoRange), typeof(AxisBase));

        public static readonly DependencyProperty AxisTitleProperty =
            DependencyProperty.Register(nameof(AxisTitle), typeof(string), typeof(AxisBase));

        public static readonly DependencyProperty AxisAlignmentProperty =
            DependencyProperty.Register(nameof(AxisAlignment), typeof(AxisAlignment), typeof(AxisBase));

        public static readonly DependencyProperty TickTextBrushProperty =
            DependencyProperty.Register(nameof(TickTextBrush), typeof(Brush), typeof(AxisBase));

        public static readonly DependencyProperty DrawMajorGridLinesProperty =
            DependencyProperty.Register(nameof(DrawMajorGridLines), typeof(bool), typeof(AxisBase));

        private ILabelProvider _labelProvider;

        public event EventHandler<VisibleRangeChangedEventArgs> VisibleRangeChanged;

        public string Id
        {
            get => (string)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }

        public IRange VisibleRange
        {
            get => (IRange)GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        public AutoRange AutoRange
        {
            get => (AutoRange)GetValue(AutoRangeProperty);
            set => SetValue(AutoRangeProperty, value);
        }

        public string AxisTitle
        {
            get => (string)GetValue(AxisTitleProperty);
            set => SetValue(AxisTitleProperty, value);
        }

        public AxisAlignment AxisAlignment
        {
            get => (AxisAlignment)GetValue(AxisAlignmentProperty);
            set => SetValue(AxisAlignmentProperty, value);
        }

        public Brush TickTextBrush
        {
            get => (Brush)GetValue(TickTextBrushProperty);
            set => SetValue(TickTextBrushProperty, value);
        }

        public bool DrawMajorGridLines
        {
            get => (bool)GetValue(DrawMajorGridLinesProperty);
            set => SetValue(DrawMajorGridLinesProperty, value);
        }

        /// <summary>The provider is handed this axis when it is set.</summary>
        public ILabelProvider LabelProvider
        {
            get => _labelProvider;
            set
            {
                _labelProvider = value;
                _labelProvider?.Init(this);
            }
        }

        /// <summary>Set by the surface: the X axis runs left to right, a Y axis bottom to top.</summary>
        public bool IsXAxis { get; internal set; }

        public SciChartSurface ParentSurface { get; internal set; }

        public ICoordinateCalculator<double> GetCurrentCoordinateCalculator()
        {
            var range = VisibleRange;
            double min = range == null ? 0 : Convert.ToDouble(range.Min, CultureInfo.InvariantCulture);
            double max = range == null ? 1 : Convert.ToDouble(range.Max, CultureInfo.InvariantCulture);
            double size = ParentSurface == null ? 0 : IsXAxis ? ParentSurface.ActualWidth : ParentSurface.ActualHeight;
            // The mapping ignores AxisAlignment: an X axis always runs along the surface width and
            // a Y axis along its height, while SciChart rotates the chart when an X axis is
            // aligned left or right. The size here is the whole surface, not the area left after
            // the axes.
            return new LinearCoordinateCalculator(min, max, size, flip: !IsXAxis);
        }
    }

    public class NumericAxis : AxisBase
    {
        public NumericAxis()
        {
            VisibleRange = new DoubleRange(0, 10);
        }
    }
}

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    public interface ILabelProvider
    {
        void Init(IAxisCore parentAxis);

        void OnBeginAxisDraw();

        string FormatLabel(IComparable dataValue);

        string FormatCursorLabel(IComparable dataValue);
    }

    public abstract class LabelProviderBase : ILabelProvider
    {
        public IAxisCore ParentAxis { get; private set; }

        public virtual void Init(IAxisCore parentAxis)
        {
            ParentAxis = parentAxis;
        }

        public virtual void OnBeginAxisDraw()
        {
        }

        public abstract string FormatLabel(IComparable dataValue);

        public abstract string FormatCursorLabel(IComparable dataValue);
    }

    public class NumericLabelProvider : LabelProviderBase
    {
        /// <summary>
        /// The text comes from the value's own ToString in the current culture and ignores any text
        /// formatting set on the axis, unlike SciChart's numeric provider, which formats with the
        /// axis' TextFormatting and CursorTextFormatting.
        /// </summary>
        public override string FormatLabel(IComparable dataValue) => string.Format(CultureInfo.CurrentCulture, "{0}", dataValue);

        public override string FormatCursorLabel(IComparable dataValue) => FormatLabel(dataValue);
    }
}

namespace SciChart.Charting.Numerics.CoordinateCalculators
{
    /// <summary>Maps data values of one axis to pixels of the surface and back.</summary>
    public interface ICoordinateCalculator<T>
    {
        double GetCoordinate(T dataValue);

        T GetDataValue(double pixelCoordinate);
    }

    /// <summary>
    /// Linear mapping of [min, max] onto [0, size] pixels; flipped for a vertical axis, whose
    /// pixels grow downwards.
    /// </summary>
    internal class LinearCoordinateCalculator : ICoordinateCalculator<double>
    {
        private readonly double _min;
        private readonly double _diff;
        private readonly double _size;
        private readonly bool _flip;

        public LinearCoordinateCalculator(double min, double max, double size, bool flip)
        {
            _min = min;
            _diff = max - min == 0 ? 1 : max - min;
            _size = size;
            _flip = flip;
        }

        public double GetCoordinate(double dataValue)
        {
            double pixel = (dataValue - _min) / _diff * _size;
            return _flip ? _size - pixel : pixel;
        }

        public double GetDataValue(double pixelCoordinate)
        {
            double pixel = _flip ? _size - pixelCoordinate : pixelCoordinate;
            return _size == 0 ? _min : _min + pixel / _size * _diff;
        }
    }
}

namespace SciChart.Charting.Visuals.Events
{
    /// <summary>
    /// Only the new range is carried, whereas SciChart's event args also give the old range and
    /// whether the change is animated.
    /// </summary>
    public class VisibleRangeChangedEventArgs : EventArgs
    {
        public VisibleRangeChangedEventArgs(IRange newVisibleRange)
        {
            NewVisibleRange = newVisibleRange;
        }

        public IRange NewVisibleRange { get; }
    }
}
