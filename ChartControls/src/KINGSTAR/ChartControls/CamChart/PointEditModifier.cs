/*
 * Lets the user drag one point of the selected series whose name matches TargetSeriesName and
 * writes each move to the chart point repository. Mouse down hit-tests the press, records the
 * point's original data values and the press position in data units, selects the matching table
 * point and places a marker. Mouse move adds the pointer's data-space offset to the original
 * values and edits the point. Mouse up reverts a short drag and resets all press state. The fields
 * set on mouse down are read by move and up, so for one press the handlers run down, moves, up.
 */
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class PointEditModifier : SeriesSelectionModifier
    {
        public static readonly DependencyProperty DecimalPlaceCountProperty =
                DependencyProperty.Register(nameof(DecimalPlaceCount), typeof(int?), typeof(PointEditModifier),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// A press that moved but lasted less than this many milliseconds counts as accidental and
        /// is reverted on release.
        /// </summary>
        private const int MIN_DRAG_TIME_IN_MILLISECOND = 200;
        private const double MARKER_SIZE = 15;
        /// <summary>
        /// Radius passed to the series hit test; a press farther than this from every point starts
        /// no edit.
        /// </summary>
        private const double HIT_TEST_RADIUS = 10;
        
        /// <summary>
        /// Snapshot taken on mouse down; the original values are the base for every move and the
        /// restore target for an accidental drag.
        /// </summary>
        private struct PointEditInfo
        {
            public HitTestInfo HitTestInfo;
            public int IndexOfDataSeries;
            public IDataSeries DataSeries;
            public double OriginalXData;
            public double OriginalYData;
        }

        private IRenderableSeries _selectedSeries;
        private PointEditInfo? _pointBeingEdited;
        private double? _mouseStartYData;
        private double? _mouseStartXData;
        /// <summary>
        /// Fully transparent marker, kept over the edited point while the press lasts.
        /// </summary>
        private readonly Ellipse _pointMarker;

        /// <summary>
        /// Set only after a successful hit, so moves without a pressed point are passed on
        /// unhandled.
        /// </summary>
        private bool _isPressedOnPoint;
        private readonly Stopwatch _pressedWatch = new Stopwatch();
        private bool _pressedMoved;

        private IChartPointRepository _chartPoints;
        private ICamTablePositionMode _positionMode;
        private string _targetSeriesName;
        
        /// <summary>
        /// Null, zero or a negative count leaves dragged values unrounded, since a lifted
        /// comparison of null with 0 is false.
        /// </summary>
        public int? DecimalPlaceCount
        {
            get
            {
                return (int?)GetValue(DecimalPlaceCountProperty);
            }
            set
            {
                // Skips SetValue and the change notification when the value is unchanged.
                if (DecimalPlaceCount == value)
                    return;

                SetValue(DecimalPlaceCountProperty, value);
                OnPropertyChanged(nameof(DecimalPlaceCount));
            }
        }

        public PointEditModifier()
        {
            _pointMarker = new Ellipse
            {
                Width = MARKER_SIZE,
                Height = MARKER_SIZE,
                Fill = new SolidColorBrush(Colors.White),
                Opacity = 0
            };
        }

        public IChartPointRepository ChartPointsRepository 
        {
            get => _chartPoints;
            set
            {
                if (Equals(_chartPoints, value))
                {
                    return;
                }

                _chartPoints = value;
                OnPropertyChanged(nameof(ChartPointsRepository));
            }
        }

        public ICamTablePositionMode CamTablePositionMode
        {
            get => _positionMode;
            set
            {
                if (Equals(_positionMode, value))
                {
                    return;
                }

                _positionMode = value;
                OnPropertyChanged(nameof(CamTablePositionMode));
            }
        }

        public string TargetSeriesName
        {
            get => _targetSeriesName;
            set
            {
                if (string.Equals(_targetSeriesName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _targetSeriesName = value;
                OnPropertyChanged(nameof(TargetSeriesName));
            }
        }

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            base.OnModifierMouseUp(e);

            // Only an already selected series with the target name can be edited; otherwise the
            // event is left unhandled.
            var currentSeries = ParentSurface.RenderableSeries
                .Where(cr => cr.DataSeries.SeriesName == TargetSeriesName)
                .FirstOrDefault(x => x.IsSelected);

            if (currentSeries == null)
            {
                e.Handled = false;
                return;
            }

            var hitInfo = currentSeries.HitTest(e.MousePoint, HIT_TEST_RADIUS, false);

            if(!hitInfo.IsHit)
            {
                e.Handled = false;
                return;
            }

            _isPressedOnPoint = true;
            _pressedWatch.Start();
            // The data series index is also used as the table point index, so the series and the
            // repository must list points in the same order.
            var pointIndex = hitInfo.DataSeriesIndex;
            _pointBeingEdited = new PointEditInfo
            {
                HitTestInfo = hitInfo,
                IndexOfDataSeries = pointIndex,
                DataSeries = currentSeries.DataSeries,
                OriginalXData = (double)currentSeries.DataSeries.XValues[pointIndex],
                OriginalYData = (double)currentSeries.DataSeries.YValues[pointIndex]
            };

            ChartPointsRepository.SelectedPoints =
                new List<ITablePoint> { ChartPointsRepository.TablePoints[pointIndex] };

            // Offsets by half the marker size so the marker is centred on the hit point.
            Canvas.SetLeft(_pointMarker, hitInfo.HitTestPoint.X - MARKER_SIZE/2);
            Canvas.SetTop(_pointMarker, hitInfo.HitTestPoint.Y - MARKER_SIZE/2);
            ModifierSurface.Children.Add(_pointMarker);

            _selectedSeries = currentSeries;
            // The press position is kept in data units so each move is measured as a data offset
            // from where the press landed, not from the point's exact position.
            _mouseStartYData = _selectedSeries.YAxis.GetCurrentCoordinateCalculator().GetDataValue(e.MousePoint.Y);
            _mouseStartXData = _selectedSeries.XAxis.GetCurrentCoordinateCalculator().GetDataValue(e.MousePoint.X);
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            _pressedWatch.Stop();
            // True only after a press on a point, so _pointBeingEdited has a value whenever it is
            // read here.
            if (accidentallyMovedWhenClickingPoint())
            {
                updateSelectedPoint(_pointBeingEdited.Value.OriginalXData, _pointBeingEdited.Value.OriginalYData);
            }

            _selectedSeries = null;
            _pointBeingEdited = null;
            _mouseStartXData = null;
            _mouseStartYData = null;

            ModifierSurface.Children.Remove(_pointMarker);

            // Deselects the series on every release, so the next edit needs it selected again.
            base.DeselectAll();
            _isPressedOnPoint = false;
            _pressedMoved = false;
            _pressedWatch.Reset();
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            base.OnModifierMouseMove(e);

            if(!_isPressedOnPoint)
            {
                e.Handled = false;
                return;
            }

            _pressedMoved = true;

            var posX = _selectedSeries.XAxis.GetCurrentCoordinateCalculator().GetDataValue(e.MousePoint.X);
            var posY = _selectedSeries.YAxis.GetCurrentCoordinateCalculator().GetDataValue(e.MousePoint.Y);

            // Offsets are taken from the press position, not from the last move, so each move
            // recomputes from the original values; e.g. original X 50, press at 52, pointer at 60
            // gives X 58.
            var deltaMovementX = posX - _mouseStartXData;
            var deltaMovementY = posY - _mouseStartYData;

            var newXData = _pointBeingEdited.Value.OriginalXData + deltaMovementX.Value;
            var newYData = _pointBeingEdited.Value.OriginalYData + deltaMovementY.Value;

            // E.g. with 2 places, 12.3456 becomes 12.35; the marker is then placed from the
            // rounded values, so it snaps with them.
            if (DecimalPlaceCount > 0)
            {
                newXData = Math.Round(newXData, (int)DecimalPlaceCount);
                newYData = Math.Round(newYData, (int)DecimalPlaceCount);
            }

            var newMarkerLeft = _selectedSeries.XAxis.GetCurrentCoordinateCalculator().GetCoordinate(newXData);
            var newMarkerTop = _selectedSeries.YAxis.GetCurrentCoordinateCalculator().GetCoordinate(newYData);

            Canvas.SetLeft(_pointMarker, newMarkerLeft - MARKER_SIZE / 2);
            Canvas.SetTop(_pointMarker, newMarkerTop - MARKER_SIZE / 2);

            updateSelectedPoint(newXData, newYData);
        }

        private void updateSelectedPoint(double newXData, double newYData)
        {
            if (setPointData(
                _pointBeingEdited.Value.DataSeries, 
                _pointBeingEdited.Value.IndexOfDataSeries,
                newXData, 
                newYData))
            {
                CamChartHelper.ForceUpdateSeriesOnChart(_pointBeingEdited.Value.DataSeries);
            }
        }

        private bool setPointData(IDataSeries series, int dataIndex, double x, double y)
        {
            // The neighbours' X values bound the new X, and the first and last points lack a lower
            // or upper neighbour. With an absolute master X must lie strictly between neighbours,
            // otherwise it only has to exceed the previous one; e.g. neighbours 10 and 30 with an
            // absolute master reject 35.
            var minX = dataIndex == 0 ? double.MinValue : (double)series.XValues[dataIndex - 1];
            var maxX = (dataIndex == series.Count - 1) ? double.MaxValue : (double)series.XValues[dataIndex + 1];
            var isValid = CamTablePositionMode.IsMasterAbsolute ? x > minX && x < maxX : x > minX;

            // A rejected X is passed as null, while Y is always passed.
            ChartPointsRepository.EditPoint(
                dataIndex, 
                isValid ? x : (double?)null, 
                y);
            return true;
        }

        private bool accidentallyMovedWhenClickingPoint()
        {
            // Needs both movement and a press shorter than MIN_DRAG_TIME_IN_MILLISECOND; a longer
            // drag or a press without movement keeps its result.
            return _pressedMoved && _pressedWatch.Elapsed < TimeSpan.FromMilliseconds(MIN_DRAG_TIME_IN_MILLISECOND);
        }
    }
}
