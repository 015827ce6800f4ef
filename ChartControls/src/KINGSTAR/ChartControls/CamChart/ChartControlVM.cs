/*
 * Builds the view model a cam chart binds to: one observable list of renderable series that holds
 * the editable data line, straight previous and next period lines, and three curve lines, plus the
 * visible axis range and the cursor text format. The data series and data line come from
 * IChartData, so whatever fills that series is plotted here. The other five series start empty,
 * and other code fills them through the public series properties. Two flags,
 * IsConnectedByStraightLine and IsPeriodic, together decide which lines show. ChangeXVisibleRange
 * and ChangeYVisibleRange feed the four range properties and HasRangeData.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using RennoLix.KINGSTAR.AppCore;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Core.Framework;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class ChartControlVM : PropertyChangedBase, IChartControlVM, IXVisibleRangeChangeNotifier, ICurvePointsOwner, IPrePostProfileLinesOwner
    {
        public static readonly string DATA_POINT_SERIES = "DATA_POINT_SERIES";
        public static readonly string PREVIOUS_DATA_POINT_SERIES = "PREVIOUS_DATA_POINT_SERIES";
        public static readonly string NEXT_DATA_POINT_SERIES = "NEXT_DATA_POINT_SERIES";
        public static readonly string CURRENT_POLY5_CURVE_SERIES = "CURRENT_POLY5_CURVE_SERIES";
        public static readonly string PREVIOUS_POLY5_CURVE_SERIES = "PREVIOUS_POLY5_CURVE_SERIES";
        public static readonly string NEXT_POLY5_CURVE_SERIES = "NEXT_POLY5_CURVE_SERIES";

        public static readonly Color POINT_COLOR = AppConstants.KINGSTAR_BLUE;
        public static readonly Color SELECTED_POINT_COLOR = AppConstants.KINGSTAR_BLUE;
        public static readonly Color DATA_LINE_COLOR = Colors.Gray;
        public static readonly Color PRE_NEXT_PERIOD_LINE_COLOR = Colors.LightBlue;

        /// <summary>
        /// Only the three curve lines built by createCureveLine get this flag; the data line and
        /// the straight previous and next lines keep their default anti-aliasing.
        /// </summary>
        private readonly bool _antiAliasing;
        private XyDataSeries<double, double> _previousLineSeries;
        private XyDataSeries<double, double> _nextLineSeries;
        private ISuspendable _suspendable;
        private IChartZoomer _chartZoomer;
        private bool _isConnectedByStraightLine;
        private bool _isPeriodic;
        private double _minVisibleX;
        private double _maxVisibleX;
        private double _minVisibleY;
        private double _maxVisibleY;

        /// <summary>
        /// Series enter this collection in constructor order: data line, previous line, next line,
        /// then the current, previous and next curves.
        /// </summary>
        public ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModels { get; } =
            new ObservableCollection<IRenderableSeriesViewModel>();

        public ChartControlVM(
            IChartData chartData,
            bool antiAliasing,
            int? decimalPlaceCount = null)
        {
            DecimalPlaceCount = decimalPlaceCount;
            _antiAliasing = antiAliasing;
            // The series and line from chartData are taken by reference, so the markers and style
            // set below change the same DataLine object that the IChartData instance exposes.
            DataSeries = chartData.DataSeries;

            DataLine = chartData.DataLine;
            // Point markers are created only outside unit-test runs; under tests DataLine keeps
            // whatever markers it already had.
            if (!KDebugger.IsUnitTesting)
            {
                DataLine.PointMarker = new EllipsePointMarker { Fill = POINT_COLOR };
                DataLine.SelectedPointMarker = new EllipsePointMarker
                {
                    Fill = SELECTED_POINT_COLOR,
                    Width = 12,
                    Height = 12,
                };
            }

            DataLine.StyleKey = "FastLineRenderableSeriesStyleForCamData";
            RenderableSeriesViewModels.Add(DataLine);
            
            // The series is set not to accept unsorted data, so whatever fills it must add points
            // in ascending X order; the same holds for NextLineSeries and the three curve series.
            PreviousLineSeries = new XyDataSeries<double, double>()
            {
                SeriesName = PREVIOUS_DATA_POINT_SERIES,
                AcceptsUnsortedData = false,
            };

            PreviousLine = new LineRenderableSeriesViewModel
            {
                DataSeries = PreviousLineSeries,
                Stroke = PRE_NEXT_PERIOD_LINE_COLOR,
                StrokeThickness = 1,
            };

            RenderableSeriesViewModels.Add(PreviousLine);            
            
            NextLineSeries = new XyDataSeries<double, double>()
            {
                SeriesName = PREVIOUS_DATA_POINT_SERIES,
                AcceptsUnsortedData = false,
            };

            NextLine = new LineRenderableSeriesViewModel
            {
                DataSeries = NextLineSeries,
                Stroke = PRE_NEXT_PERIOD_LINE_COLOR,
                StrokeThickness = 1,
            };

            RenderableSeriesViewModels.Add(NextLine);            
            // Each curve line adds itself to RenderableSeriesViewModels inside createCureveLine,
            // so no separate Add is needed here. The current curve uses the data line colour and
            // its two neighbours the light period colour.
            CurrentCurve = createCureveLine(CURRENT_POLY5_CURVE_SERIES, DATA_LINE_COLOR);
            PreviousCurve = createCureveLine(PREVIOUS_POLY5_CURVE_SERIES, PRE_NEXT_PERIOD_LINE_COLOR);
            NextCurve = createCureveLine(NEXT_POLY5_CURVE_SERIES, PRE_NEXT_PERIOD_LINE_COLOR);

            // These casts cannot fail because createCureveLine always assigns an
            // XyDataSeries<double, double>; keeping them gives outside code typed access for
            // filling curve points.
            CurrentCurveSeries = (XyDataSeries<double, double>)CurrentCurve.DataSeries;
            PreviousCurveSeries = (XyDataSeries<double, double>)PreviousCurve.DataSeries;
            NextCurveSeries = (XyDataSeries<double, double>)NextCurve.DataSeries;
        }

        /// <summary>
        /// Creates an empty series with the given name, wraps it in a line with the given stroke
        /// and the constructor's anti-aliasing flag, and registers the line before returning it. It
        /// relies on _antiAliasing already being set, which the constructor does before its first
        /// call.
        /// </summary>
        private LineRenderableSeriesViewModel createCureveLine(
            string seriesName,
            Color color)
        {
            var series =
                new XyDataSeries<double, double>()
                {
                    SeriesName = seriesName,
                    AcceptsUnsortedData = false,
                };
            var curve =
                new LineRenderableSeriesViewModel
                {
                    DataSeries = series,
                    Stroke = color,
                    AntiAliasing = _antiAliasing,
                };
            RenderableSeriesViewModels.Add(curve);
            return curve;
        }

        public XyDataSeries<double, double> DataSeries { get; }

        public LineRenderableSeriesViewModel DataLine { get; }

        public XyDataSeries<double, double> CurrentCurveSeries { get; }

        public XyDataSeries<double, double> PreviousCurveSeries { get; }

        public XyDataSeries<double, double> NextCurveSeries { get; }

        /// <summary>
        /// The curve and straight line view models stay private, so only the two flags below drive
        /// their visibility; outside code gets just their data series.
        /// </summary>
        private LineRenderableSeriesViewModel CurrentCurve { get; }

        private LineRenderableSeriesViewModel PreviousCurve { get; }

        private LineRenderableSeriesViewModel NextCurve { get; }

        public XyDataSeries<double, double> PreviousLineSeries
        {
            get { return _previousLineSeries; }
            // The setter is private and only the constructor assigns it, so this notification
            // fires once, before any binding can exist.
            private set
            {
                if (Equals(_previousLineSeries, value))
                {
                    return;
                }

                _previousLineSeries = value;
                RaisePropertyChanged("PreviousLineSeries");
            }
        }

        public XyDataSeries<double, double> NextLineSeries
        {
            get { return _nextLineSeries; }
            private set
            {
                if (Equals(_nextLineSeries, value))
                {
                    return;
                }

                _nextLineSeries = value;
                RaisePropertyChanged("NextLineSeries");
            }
        }

        private LineRenderableSeriesViewModel PreviousLine { get; }

        private LineRenderableSeriesViewModel NextLine { get; }

        public ISuspendable Suspendable
        {
            get { return _suspendable; }
            set
            {
                if (Equals(_suspendable, value))
                {
                    return;
                }

                _suspendable = value;
                RaisePropertyChanged("Suspendable");
            }
        }

        public IChartZoomer ChartZoomer
        {
            get => _chartZoomer;
            set
            {
                if (Equals(_chartZoomer, value))
                {
                    return;
                }

                _chartZoomer = value;
                RaisePropertyChanged("ChartZoomer");
            }
        }

        /// <summary>
        /// In straight-line mode the data line gets stroke thickness 1 and the current curve is
        /// hidden. Otherwise the data line's stroke drops to 0, leaving its point markers, and the
        /// current curve shows instead. There is no equality check, so every assignment raises the
        /// notification and reapplies visibility.
        /// </summary>
        public bool IsConnectedByStraightLine
        {
            get { return _isConnectedByStraightLine; }
            set
            {
                _isConnectedByStraightLine = value;
                RaisePropertyChanged("IsConnectedByStraightLine");

                DataLine.StrokeThickness = value ? 1 : 0;
                CurrentCurve.IsVisible = !value;
                updateLinesVisibility();

            }
        }

        public bool IsPeriodic
        {
            get { return _isPeriodic; }
            set
            {
                _isPeriodic = value;
                RaisePropertyChanged("IsPeriodic");
                // IsPeriodic is recomputed together with the straight-line flag because the four
                // period lines depend on both.
                updateLinesVisibility();
            }
        }

        /// <summary>
        /// If periodic and straight, the previous and next straight lines show. If periodic and not
        /// straight, the previous and next curves show. If not periodic, all four are hidden. For
        /// example, IsPeriodic true with IsConnectedByStraightLine false shows the curves and hides
        /// the lines.
        /// </summary>
        private void updateLinesVisibility()
        {
            PreviousCurve.IsVisible = IsPeriodic && !IsConnectedByStraightLine;
            NextCurve.IsVisible = IsPeriodic && !IsConnectedByStraightLine;

            PreviousLine.IsVisible = IsPeriodic && IsConnectedByStraightLine;
            NextLine.IsVisible = IsPeriodic && IsConnectedByStraightLine;
        }

        public int? DecimalPlaceCount { get; }

        /// <summary>
        /// This string is rebuilt on every read. For DecimalPlaceCount 3 the loop appends three
        /// '#', giving "0.###", which shows at most three decimals and drops trailing zeros. A
        /// count of 0 or less yields the general "G" format.
        /// </summary>
        public string CursorTextFormatting
        {
            get
            {
                if (DecimalPlaceCount < 1)
                {
                    return "G";
                }
                var pattern = "";
                for (var i = 0; i < DecimalPlaceCount; i++)
                {
                    pattern += "#";
                }
                return "0." + pattern;
            }
        }

        /// <summary>
        /// Only ChangeXVisibleRange raises this event; a Y range change raises property
        /// notifications only.
        /// </summary>
        public event EventHandler<EventArgs> XVisibleRangeChanged;

        /// <summary>
        /// Both bounds are assigned before the event fires, so handlers read a consistent range.
        /// The event fires even when neither bound changed.
        /// </summary>
        public void ChangeXVisibleRange(double xMin, double xMax)
        {
            MinVisibleX = xMin;
            MaxVisibleX = xMax;
            XVisibleRangeChanged?.Invoke(this, new EventArgs());
        }

        public void ChangeYVisibleRange(double yMin, double yMax)
        {
            MinVisibleY = yMin;
            MaxVisibleY = yMax;
        }

        public double MinVisibleX
        {
            get { return _minVisibleX; }
            // An exact double comparison skips notification for an identical value. Any change
            // also re-notifies HasRangeData, which derives from all four bounds; the other three
            // range setters behave the same way.
            private set
            {
                if (_minVisibleX == value)
                {
                    return;
                }

                _minVisibleX = value;
                RaisePropertyChanged(nameof(HasRangeData));
                RaisePropertyChanged(nameof(MinVisibleX));
            }
        }

        public double MaxVisibleX
        {
            get { return _maxVisibleX; }
            private set
            {
                if (_maxVisibleX == value)
                {
                    return;
                }

                _maxVisibleX = value;
                RaisePropertyChanged(nameof(HasRangeData));
                RaisePropertyChanged(nameof(MaxVisibleX));
            }
        }

        public double MinVisibleY
        {
            get { return _minVisibleY; }
            private set
            {
                if (_minVisibleY == value)
                {
                    return;
                }

                _minVisibleY = value;
                RaisePropertyChanged(nameof(HasRangeData));
                RaisePropertyChanged(nameof(MinVisibleY));
            }
        }

        public double MaxVisibleY
        {
            get { return _maxVisibleY; }
            private set
            {
                if (_maxVisibleY == value)
                {
                    return;
                }

                _maxVisibleY = value;
                RaisePropertyChanged(nameof(HasRangeData));
                RaisePropertyChanged(nameof(MaxVisibleY));
            }
        }

        /// <summary>
        /// True once the chart has reported a visible range of some width and height.
        /// </summary>
        public bool HasRangeData => MaxVisibleX > MinVisibleX && MaxVisibleY > MinVisibleY;
    }
}
