// Stands in for the SciChart chart library's surface (SciChart.Charting.Visuals,
// SciChart.Charting.Visuals.RenderableSeries, SeriesBinding, ThemeManager, the zoom history): a
// control that holds the axes, the modifiers and one renderable series per bound series view model,
// passes mouse and wheel input to the modifiers, fits axes to the data and keeps a zoom history. Nothing is
// drawn; the licence key it is given unlocks nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.HistoryManagers;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Framework;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.ChartModifiers")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Model.ChartSeries")]
[assembly: XmlnsPrefix("http://schemas.abtsoftware.co.uk/scichart", "s")]

namespace SciChart.Charting
{
    public enum XyDirection
    {
        XDirection,
        YDirection,
        XYDirection,
    }

    /// <summary>The named theme of a chart element, kept as an attached value.</summary>
    public static class ThemeManager
    {
        /// <summary>
        /// The theme name is only stored in this stub; in SciChart, setting ThemeManager.Theme also
        /// applies that theme's styles to the element and its children.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(string), typeof(ThemeManager));

        public static void SetTheme(DependencyObject element, string theme) => element.SetValue(ThemeProperty, theme);

        public static string GetTheme(DependencyObject element) => (string)element.GetValue(ThemeProperty);
    }
}

namespace SciChart.Core.Utility.Mouse
{
    public class ModifierMouseArgs : EventArgs
    {
        public ModifierMouseArgs(Point mousePoint)
        {
            MousePoint = mousePoint;
        }

        public ModifierMouseArgs(Point mousePoint, int delta) : this(mousePoint)
        {
            Delta = delta;
        }

        /// <summary>The wheel's turn, 120 a notch, positive away from the user.</summary>
        public int Delta { get; }

        /// <summary>The mouse position in pixels of the surface.</summary>
        public Point MousePoint { get; }

        public bool Handled { get; set; }
    }
}

namespace SciChart.Charting.Visuals
{
    public interface ISciChartSurface
    {
        void ZoomExtents();
    }

    public class AxisCollection : ObservableCollection<IAxis>
    {
    }

    public class SciChartSurface : ContentControl, ISciChartSurface, ISuspendable
    {
        private readonly List<object> _logicalChildren = new List<object>();
        private IAxis _xAxis;
        private ChartModifierBase _chartModifier;
        private INotifyCollectionChanged _boundViewModels;
        private int _suspendCount;

        public SciChartSurface()
        {
            YAxes = new AxisCollection();
            YAxes.CollectionChanged += (s, e) =>
            {
                foreach (IAxis axis in e.OldItems ?? new IAxis[0])
                {
                    detach(axis);
                }
                foreach (IAxis axis in e.NewItems ?? new IAxis[0])
                {
                    attach(axis, false);
                }
                updateSeriesAxes();
            };
            RenderableSeries = new ObservableCollection<IRenderableSeries>();
            ZoomHistoryManager = new ZoomHistoryManager(this);
            ModifierSurface = new Canvas { Background = Brushes.Transparent };
            Content = ModifierSurface;
        }

        /// <summary>Accepted and not used: the chart draws nothing and unlocks nothing.</summary>
        public static void SetRuntimeLicenseKey(string key)
        {
        }

        public event EventHandler Rendered;

        public IAxis XAxis
        {
            get => _xAxis;
            set
            {
                detach(_xAxis);
                _xAxis = value;
                attach(_xAxis, true);
                updateSeriesAxes();
            }
        }

        /// <summary>The first Y axis; setting it replaces all Y axes.</summary>
        public IAxis YAxis
        {
            get => YAxes.FirstOrDefault();
            set
            {
                YAxes.Clear();
                if (value != null)
                {
                    YAxes.Add(value);
                }
            }
        }

        public AxisCollection YAxes { get; }

        public ChartModifierBase ChartModifier
        {
            get => _chartModifier;
            set
            {
                if (_chartModifier != null)
                {
                    _chartModifier.ParentSurface = null;
                    removeLogical(_chartModifier);
                }
                _chartModifier = value;
                if (_chartModifier != null)
                {
                    addLogical(_chartModifier);
                    _chartModifier.ParentSurface = this;
                }
            }
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries { get; }

        public ZoomHistoryManager ZoomHistoryManager { get; }

        /// <summary>The layer on which modifiers place their markers, over the whole surface.</summary>
        public Canvas ModifierSurface { get; }

        public IUpdateSuspender SuspendUpdates()
        {
            _suspendCount++;
            return new UpdateSuspender(() =>
            {
                if (--_suspendCount == 0)
                {
                    InvalidateVisual();
                }
            });
        }

        /// <summary>
        /// Sets the X axis to the X values of all visible series, and each Y axis to the Y (and Y1)
        /// values of the visible series drawn on it.
        /// </summary>
        public void ZoomExtents()
        {
            var visible = RenderableSeries.Where(e => e.IsVisible && e.DataSeries != null).ToList();
            if (XAxis != null)
            {
                setRange(XAxis, visible.SelectMany(e => values(e.DataSeries.XValues)));
            }
            foreach (var yAxis in YAxes)
            {
                setRange(yAxis, visible.Where(e => e.YAxis == yAxis).SelectMany(e => values(e.DataSeries.YValues)
                    .Concat(values((e.DataSeries as IXyyDataSeries)?.Y1Values ?? new object[0]))));
            }
        }

        private static IEnumerable<double> values(IList list) =>
            list.Cast<object>().Select(e => Convert.ToDouble(e, CultureInfo.InvariantCulture));

        private static void setRange(IAxis axis, IEnumerable<double> values)
        {
            var list = values.ToList();
            if (list.Count > 0)
            {
                axis.VisibleRange = new DoubleRange(list.Min(), list.Max());
            }
        }

        internal void BindSeries(IEnumerable viewModels)
        {
            if (_boundViewModels != null)
            {
                _boundViewModels.CollectionChanged -= viewModels_CollectionChanged;
            }
            _boundViewModels = viewModels as INotifyCollectionChanged;
            if (_boundViewModels != null)
            {
                _boundViewModels.CollectionChanged += viewModels_CollectionChanged;
            }
            rebuildSeries(viewModels);
        }

        private void viewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            rebuildSeries((IEnumerable)sender);
        }

        private void rebuildSeries(IEnumerable viewModels)
        {
            RenderableSeries.Clear();
            foreach (IRenderableSeriesViewModel viewModel in viewModels?.Cast<IRenderableSeriesViewModel>() ?? Enumerable.Empty<IRenderableSeriesViewModel>())
            {
                // Every view model becomes a FastLineRenderableSeries in this stub, whatever its
                // type; SciChart's series binding creates the renderable series type that matches
                // each view model type, such as a band series for a band view model.
                RenderableSeries.Add(new FastLineRenderableSeries(viewModel));
            }
            updateSeriesAxes();
        }

        private void updateSeriesAxes()
        {
            foreach (var series in RenderableSeries.OfType<BaseRenderableSeries>())
            {
                series.XAxis = XAxis;
                series.YAxis = YAxes.FirstOrDefault(e => e.Id == series.YAxisId) ?? YAxes.FirstOrDefault();
                if (series.DataSeries != null)
                {
                    series.DataSeries.ParentSurface = this;
                }
            }
        }

        private void attach(IAxis axis, bool isXAxis)
        {
            if (axis is AxisBase axisBase)
            {
                axisBase.IsXAxis = isXAxis;
                axisBase.ParentSurface = this;
                addLogical(axisBase);
            }
        }

        private void detach(IAxis axis)
        {
            if (axis is AxisBase axisBase)
            {
                axisBase.ParentSurface = null;
                removeLogical(axisBase);
            }
        }

        private void addLogical(object child)
        {
            _logicalChildren.Add(child);
            AddLogicalChild(child);
        }

        private void removeLogical(object child)
        {
            _logicalChildren.Remove(child);
            RemoveLogicalChild(child);
        }

        protected override IEnumerator LogicalChildren =>
            _logicalChildren.Concat(new[] { Content }.Where(e => e != null)).GetEnumerator();

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Rendered?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the pixel position reaches the modifier in this stub, so a modifier cannot tell
            // which button or modifier key was used; SciChart's ModifierMouseArgs also carry the
            // mouse buttons and the keyboard modifier state.
            _chartModifier?.OnModifierMouseDown(new ModifierMouseArgs(e.GetPosition(this)));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            _chartModifier?.OnModifierMouseMove(new ModifierMouseArgs(e.GetPosition(this)));
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            _chartModifier?.OnModifierMouseUp(new ModifierMouseArgs(e.GetPosition(this)));
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            _chartModifier?.OnModifierMouseWheel(new ModifierMouseArgs(e.GetPosition(this), e.Delta));
        }
    }

    /// <summary>What a legend lists: the series of its surface.</summary>
    public class ChartDataObject
    {
        public ChartDataObject(IEnumerable<IRenderableSeries> seriesInfo)
        {
            SeriesInfo = seriesInfo;
        }

        public IEnumerable<IRenderableSeries> SeriesInfo { get; }
    }

    public class SciChartLegend : Control
    {
        public static readonly DependencyProperty LegendDataProperty =
            DependencyProperty.Register(nameof(LegendData), typeof(ChartDataObject), typeof(SciChartLegend));

        public static readonly DependencyProperty ShowVisibilityCheckboxesProperty =
            DependencyProperty.Register(nameof(ShowVisibilityCheckboxes), typeof(bool), typeof(SciChartLegend));

        public ChartDataObject LegendData
        {
            get => (ChartDataObject)GetValue(LegendDataProperty);
            set => SetValue(LegendDataProperty, value);
        }

        public bool ShowVisibilityCheckboxes
        {
            get => (bool)GetValue(ShowVisibilityCheckboxesProperty);
            set => SetValue(ShowVisibilityCheckboxesProperty, value);
        }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    /// <summary>Binds a surface's series to a collection of series view models.</summary>
    public static class SeriesBinding
    {
        public static readonly DependencyProperty RenderableSeriesProperty =
            DependencyProperty.RegisterAttached("RenderableSeries", typeof(IEnumerable), typeof(SeriesBinding),
                new PropertyMetadata(null, (d, e) => (d as Visuals.SciChartSurface)?.BindSeries((IEnumerable)e.NewValue)));

        public static void SetRenderableSeries(DependencyObject element, IEnumerable value) => element.SetValue(RenderableSeriesProperty, value);

        public static IEnumerable GetRenderableSeries(DependencyObject element) => (IEnumerable)element.GetValue(RenderableSeriesProperty);
    }
}

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public struct HitTestInfo
    {
        public bool IsHit { get; set; }

        public int DataSeriesIndex { get; set; }

        /// <summary>The pixel position of the point that was hit.</summary>
        public Point HitTestPoint { get; set; }
    }

    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; }

        bool IsSelected { get; set; }

        bool IsVisible { get; set; }

        string YAxisId { get; }

        IAxis XAxis { get; }

        IAxis YAxis { get; }

        HitTestInfo HitTest(Point rawPoint, double hitTestRadius, bool interpolate);
    }

    /// <summary>A series shown by the surface for one series view model, whose values it reads and sets.</summary>
    public abstract class BaseRenderableSeries : IRenderableSeries
    {
        protected BaseRenderableSeries(IRenderableSeriesViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IRenderableSeriesViewModel ViewModel { get; }

        public IDataSeries DataSeries => ViewModel.DataSeries;

        public bool IsSelected { get => ViewModel.IsSelected; set => ViewModel.IsSelected = value; }

        public bool IsVisible { get => ViewModel.IsVisible; set => ViewModel.IsVisible = value; }

        public string YAxisId => ViewModel.YAxisId;

        public IAxis XAxis { get; internal set; }

        public IAxis YAxis { get; internal set; }

        /// <summary>
        /// The data point nearest to rawPoint, if it lies within hitTestRadius pixels of it.
        /// </summary>
        public HitTestInfo HitTest(Point rawPoint, double hitTestRadius, bool interpolate)
        {
            var nearest = new HitTestInfo { DataSeriesIndex = -1 };
            if (DataSeries == null || XAxis == null || YAxis == null)
            {
                return nearest;
            }
            var xCalc = XAxis.GetCurrentCoordinateCalculator();
            var yCalc = YAxis.GetCurrentCoordinateCalculator();
            double nearestDistance = double.MaxValue;
            // The interpolate argument is ignored in this stub, and only exact data points, tested
            // against their Y values, can be hit; SciChart can interpolate along a line between
            // points when interpolate is true.
            for (int i = 0; i < DataSeries.Count; i++)
            {
                var point = new Point(
                    xCalc.GetCoordinate(Convert.ToDouble(DataSeries.XValues[i], CultureInfo.InvariantCulture)),
                    yCalc.GetCoordinate(Convert.ToDouble(DataSeries.YValues[i], CultureInfo.InvariantCulture)));
                double distance = (point - rawPoint).Length;
                if (distance <= hitTestRadius && distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = new HitTestInfo
                    {
                        IsHit = true,
                        DataSeriesIndex = i,
                        HitTestPoint = point,
                    };
                }
            }
            return nearest;
        }
    }

    public class FastLineRenderableSeries : BaseRenderableSeries
    {
        public FastLineRenderableSeries(IRenderableSeriesViewModel viewModel) : base(viewModel)
        {
        }
    }
}

namespace SciChart.Charting.HistoryManagers
{
    /// <summary>Names one axis of a surface in the zoom history.</summary>
    public struct AxisKey : IEquatable<AxisKey>
    {
        public AxisKey(IAxis axis)
        {
            AxisId = axis.Id;
            IsXAxis = axis.IsXAxis;
        }

        public string AxisId { get; }

        public bool IsXAxis { get; }

        public bool Equals(AxisKey other) => AxisId == other.AxisId && IsXAxis == other.IsXAxis;

        public override bool Equals(object obj) => obj is AxisKey other && Equals(other);

        public override int GetHashCode() => (AxisId ?? "").GetHashCode() ^ IsXAxis.GetHashCode();
    }

    /// <summary>
    /// Keeps the visible ranges of the surface's axes, one entry a push; Undo goes back one entry.
    /// </summary>
    public class ZoomHistoryManager
    {
        private readonly Visuals.SciChartSurface _surface;
        private readonly Dictionary<AxisKey, IRange> _latest = new Dictionary<AxisKey, IRange>();
        private readonly Stack<Dictionary<AxisKey, IRange>> _history = new Stack<Dictionary<AxisKey, IRange>>();

        public ZoomHistoryManager(Visuals.SciChartSurface surface)
        {
            _surface = surface;
        }

        private IEnumerable<IAxis> axes => new[] { _surface.XAxis }.Concat(_surface.YAxes).Where(e => e != null);

        /// <summary>Sets the range the next push records for that axis.</summary>
        public void SaveLatestRange(AxisKey key, IRange range)
        {
            _latest[key] = range;
        }

        /// <summary>Records the ranges of all axes, those saved since the last push first.</summary>
        public void PushAll()
        {
            var entry = new Dictionary<AxisKey, IRange>();
            foreach (var axis in axes)
            {
                var key = new AxisKey(axis);
                entry[key] = _latest.TryGetValue(key, out var saved) ? saved : axis.VisibleRange;
            }
            _latest.Clear();
            _history.Push(entry);
        }

        /// <summary>Drops the newest entry and gives the axes the ranges of the one before it.</summary>
        public void Undo()
        {
            if (_history.Count == 0)
            {
                return;
            }
            if (_history.Count > 1)
            {
                _history.Pop();
            }
            var entry = _history.Peek();
            foreach (var axis in axes)
            {
                if (entry.TryGetValue(new AxisKey(axis), out var range))
                {
                    axis.VisibleRange = range;
                }
            }
        }

        public void ClearHistory()
        {
            _latest.Clear();
            _history.Clear();
        }
    }
}
