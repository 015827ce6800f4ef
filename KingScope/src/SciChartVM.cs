using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using SciChart.Charting.HistoryManagers;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;
using SciChart.Data.Model;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The chart of the main window: one series a channel, in the channel's value type, drawn on
    /// the y-axis of the channel or of its group, against the x-axis of cycles. The y-axes follow
    /// the y-axes manager; the surface itself is the main window's.
    /// </summary>
    public class SciChartVM : ViewModelBase, ISciChartVM
    {
        /// <summary>
        /// A y-axis whose range is this value at both ends has not been set since it was made.
        /// </summary>
        public const double Y_AXIS_DEFAULT_MIN_MAX = 0;

        public const string X_AXIS_ID = "XAxis";

        private readonly IChannelsOwner _channelsOwner;
        private readonly IZoomPanTargetManager _zoomPanTargetManager;
        private readonly List<XyDataSeriesExt> _dataSeriesList = new List<XyDataSeriesExt>();
        private readonly Dictionary<Channel, LineRenderableSeriesViewModel> _renderableSeries =
            new Dictionary<Channel, LineRenderableSeriesViewModel>();

        private DoubleRange _xAxisDataRange = new DoubleRange(0, 10000);
        private bool _isWaitingForTrigger;
        private int _currentCycle;

        public SciChartVM(IChannelsOwner channelsOwner, IYAxesManager yAxesManager, IZoomPanTargetManager zoomPanTargetManager)
        {
            _channelsOwner = channelsOwner;
            _zoomPanTargetManager = zoomPanTargetManager;
            XAxis = new NumericAxis
            {
                Id = X_AXIS_ID,
                AxisTitle = LAN.CYCLE,
                AutoRange = AutoRange.Never,
                VisibleRange = new DoubleRange(_xAxisDataRange.Min, _xAxisDataRange.Max)
            };

            foreach (var channel in channelsOwner.Channels)
            {
                var renderable = new LineRenderableSeriesViewModel();
                _renderableSeries[channel] = renderable;
                RenderableSeries.Add(renderable);
                _dataSeriesList.Add(null);
                replaceSeries(channel);
                updateRenderable(channel);
                channel.PropertyChanged += Channel_PropertyChanged;
            }

            foreach (var yAxis in yAxesManager.YAxes)
            {
                addYAxis(yAxis);
            }
            yAxesManager.YAxes.CollectionChanged += YAxes_CollectionChanged;
            UpdateYAxisGridLine();
        }

        #region ILoggableChart, IChartData, IXAxisInfo

        public ISuspendable Suspendable => MainWindow.PrimarySciChartSurface;

        public ZoomHistoryManager ZoomHistoryManager => MainWindow.PrimarySciChartSurface.ZoomHistoryManager;

        public IEnumerable<XyDataSeriesExt> DataSeriesList => _dataSeriesList;

        public IAxis XAxis { get; }

        public DoubleRange XAxisDataRange
        {
            get { return _xAxisDataRange; }
            set { Set(ref _xAxisDataRange, value); }
        }

        public bool IsWaitingForTrigger
        {
            get { return _isWaitingForTrigger; }
            set { Set(ref _isWaitingForTrigger, value); }
        }

        public int CurrentCycle
        {
            get { return _currentCycle; }
            set { Set(ref _currentCycle, value); }
        }

        /// <summary>
        /// The axis of the channel's group, or its own when it is in none.
        /// </summary>
        public IAxis GetYAxis(Channel channel)
        {
            var id = yAxisIdOf(channel);
            return YAxes.FirstOrDefault(d => d.Id == id);
        }

        #endregion

        public ObservableCollection<IAxis> YAxes { get; } = new ObservableCollection<IAxis>();

        public ObservableCollection<IRenderableSeriesViewModel> RenderableSeries { get; } =
            new ObservableCollection<IRenderableSeriesViewModel>();

        /// <summary>
        /// The y-axes that zoom and pan act on: the axis of the zoom/pan target (a group's or an
        /// ungrouped channel's), or every y-axis when there is no target.
        /// </summary>
        public IEnumerable<IAxis> ZoomPanYAxes
        {
            get
            {
                var target = _zoomPanTargetManager.ZoomPanTarget;
                return target == null ? YAxes.ToList() : YAxes.Where(d => d.Id == target.SciChartYAxisId).ToList();
            }
        }

        /// <summary>
        /// Only the first y-axis draws grid lines, so the lines of several axes do not overlap.
        /// </summary>
        public void UpdateYAxisGridLine()
        {
            var first = YAxes.FirstOrDefault();
            foreach (var axis in YAxes.OfType<AxisBase>())
            {
                axis.DrawMajorGridLines = axis == first;
            }
        }

        /// <summary>
        /// Records the surface's current ranges as the newest zoom history entry.
        /// </summary>
        public static void SaveRangesToHistory(SciChartSurface surface)
        {
            foreach (var axis in new[] { surface.XAxis }.Concat(surface.YAxes).Where(d => d != null))
            {
                surface.ZoomHistoryManager.SaveLatestRange(new AxisKey(axis), axis.VisibleRange);
            }
            surface.ZoomHistoryManager.PushAll();
        }

        /// <summary>
        /// Fits the y-axes to their samples and shows the whole sweep on the x-axis.
        /// </summary>
        public static void ZoomToFit(SciChartSurface surface, DoubleRange xAxisDataRange)
        {
            surface.ZoomExtents();
            surface.XAxis.VisibleRange = new DoubleRange(xAxisDataRange.Min, xAxisDataRange.Max);
            SaveRangesToHistory(surface);
        }

        private static string yAxisIdOf(Channel channel)
        {
            return channel.ParentGroup != null ? channel.ParentGroup.SciChartYAxisId : channel.SciChartYAxisId;
        }

        private void Channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var channel = (Channel)sender;
            switch (e.PropertyName)
            {
                case nameof(Channel.LogDataType):
                    replaceSeries(channel);
                    updateRenderable(channel);
                    break;
                case nameof(Channel.IsDeleted):
                    if (channel.IsDeleted)
                    {
                        seriesOf(channel).InnerSeries.Clear();
                    }
                    updateRenderable(channel);
                    break;
                case nameof(Channel.IsVisibleOnChart):
                case nameof(Channel.ParentGroup):
                case nameof(Channel.Color):
                    updateRenderable(channel);
                    updateAxisLook(channel);
                    break;
                case nameof(Channel.ChannelDisplay):
                    seriesOf(channel).InnerSeries.SeriesName = channel.ChannelDisplay;
                    updateAxisLook(channel);
                    break;
            }
        }

        private XyDataSeriesExt seriesOf(Channel channel)
        {
            return _dataSeriesList[_channelsOwner.Channels.IndexOf(channel)];
        }

        /// <summary>
        /// A channel whose value type changed gets a new, empty series of that type.
        /// </summary>
        private void replaceSeries(Channel channel)
        {
            var series = new XyDataSeriesExt(channel, channel.LogDataType.GetNumericDataTypeForSciChart());
            series.InnerSeries.SeriesName = channel.ChannelDisplay;
            _dataSeriesList[_channelsOwner.Channels.IndexOf(channel)] = series;
            _renderableSeries[channel].DataSeries = series.InnerSeries;
        }

        private void updateRenderable(Channel channel)
        {
            var renderable = _renderableSeries[channel];
            renderable.YAxisId = yAxisIdOf(channel);
            renderable.Stroke = channel.Color;
            renderable.IsVisible = channel.IsVisibleOnChart && !channel.IsDeleted;
        }

        private void updateAxisLook(Channel channel)
        {
            var axis = YAxes.FirstOrDefault(d => d.Id == channel.SciChartYAxisId);
            if (axis == null)
            {
                return;
            }
            axis.AxisTitle = channel.ChannelDisplay;
            axis.TickTextBrush = channel.ColorBrush;
        }

        private void YAxes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (IYAxis yAxis in e.OldItems ?? new IYAxis[0])
            {
                var axis = YAxes.FirstOrDefault(d => d.Id == yAxis.SciChartYAxisId);
                if (axis != null)
                {
                    YAxes.Remove(axis);
                }
            }
            foreach (IYAxis yAxis in e.NewItems ?? new IYAxis[0])
            {
                addYAxis(yAxis);
            }
            UpdateYAxisGridLine();
        }

        /// <summary>
        /// A new axis starts on the left, with the default range, so the first samples drawn set
        /// its range.
        /// </summary>
        private void addYAxis(IYAxis yAxis)
        {
            var axis = new NumericAxis
            {
                Id = yAxis.SciChartYAxisId,
                AxisAlignment = AxisAlignment.Left,
                AutoRange = AutoRange.Never,
                VisibleRange = new DoubleRange(Y_AXIS_DEFAULT_MIN_MAX, Y_AXIS_DEFAULT_MIN_MAX)
            };
            var channel = yAxis as Channel;
            if (channel != null)
            {
                axis.AxisTitle = channel.ChannelDisplay;
                axis.TickTextBrush = channel.ColorBrush;
            }
            else
            {
                axis.AxisTitle = ((IChannelGroup)yAxis).YAxisTitle;
            }
            YAxes.Add(axis);
        }
    }
}
