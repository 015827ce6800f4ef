/*
 * Keeps two extra chart series in step with point changes: copies of the table points shifted back
 * and shifted forward by the profile's X span and Y span. Each change event either patches the
 * same index in both series or rebuilds both from every point. Any mode other than both-absolute
 * always rebuilds, because a relative point's position depends on the points before it. The patch
 * paths write series index i for table point i, so the series must stay aligned with the table.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System;
    using RennoLix.KINGSTAR.AppCore;
    using SciChart.Charting.Model.DataSeries;

    public class PrePostProfileLineUpdater : IPrePostProfileLineUpdater
    {
        private readonly ICamTablePositionMode _camTablePositionMode;
        private readonly IChartPoints _chartPoints;
        private readonly IPointsChangeNotifier _pointsChangeNotifier;
        private readonly IPrePostProfileLinesOwner _linesOwner;

        public PrePostProfileLineUpdater(
            ICamTablePositionMode camTablePositionMode,
            IChartPoints chartPoints,
            IPointsChangeNotifier pointsChangeNotifier,
            IPrePostProfileLinesOwner prePostLinesOwner)
        {
            _camTablePositionMode = camTablePositionMode ?? throw new ArgumentNullException();
            _chartPoints = chartPoints ?? throw new ArgumentNullException();
            _pointsChangeNotifier = pointsChangeNotifier ?? throw new ArgumentNullException();
            _linesOwner = prePostLinesOwner ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Subscribes to all five events; there is no started flag, so each call adds another set
        /// of handlers.
        /// </summary>
        public void StartListening()
        {
            _pointsChangeNotifier.PointAdded += pointAdded;
            _pointsChangeNotifier.PointRemoved += (s, e) => pointRemoved(e.RemovedPointIndex);
            _pointsChangeNotifier.PointEdited += pointEdited;
            _pointsChangeNotifier.PointsReset += (s, e) => resetPoints();
            _pointsChangeNotifier.BatchPointsRemoved += batchPointsRemoved;
        }

        private void resetPoints()
        {
            // When a suspendable is set, the clear and refill are batched into one redraw; with
            // none set the using block receives null and simply runs.
            using (_linesOwner.Suspendable?.SuspendUpdates())
            {
                _linesOwner.PreviousLineSeries.Clear();
                _linesOwner.NextLineSeries.Clear();
                // The local names are as they stand: previousSpan holds the X span and nextSpan
                // the Y span, and both series use both spans.
                var previousSpan = _chartPoints.GetXProfileSpan();
                var nextSpan = _chartPoints.GetYProfileSpan();

                foreach (var tablePoint in _chartPoints.TablePoints)
                {
                    // E.g. spans 360 and 100 map point (90, 10) to (-270, -90) in the previous
                    // series and to (450, 110) in the next one.
                    _linesOwner.PreviousLineSeries.Append(tablePoint.X - previousSpan, tablePoint.Y - nextSpan);
                    _linesOwner.NextLineSeries.Append(tablePoint.X + previousSpan, tablePoint.Y + nextSpan);
                }
            }
        }

        private void pointAdded(object sender, PointAddedEventArgs e)
        {
            // Only both-absolute mode is patched in place; otherwise the rebuild recomputes every
            // shifted point.
            if (_camTablePositionMode.IsBothAbsolute == false)
            {
                resetPoints();
                return;
            }

            // A point added at the end goes through a full rebuild rather than an insert.
            if (e.NewPointIndex == _chartPoints.TablePoints.LastIndex())
            {
                resetPoints();
                return;
            }

            var currentPoint = _chartPoints.TablePoints[e.NewPointIndex];
            var previousSpan = _chartPoints.GetXProfileSpan();
            var nextSpan = _chartPoints.GetYProfileSpan();

            // With empty series, each first gets a seed point at the origin shifted by the spans,
            // e.g. (-360, -100) and (360, 100).
            if (_linesOwner.PreviousLineSeries.Count == 0)
            {
                _linesOwner.PreviousLineSeries.Append(-previousSpan, -nextSpan);
                _linesOwner.NextLineSeries.Append(previousSpan, nextSpan);
            }

            // Inserting at the table index moves later series points up one place, just as the
            // table points moved.
            _linesOwner.PreviousLineSeries.Insert(e.NewPointIndex, currentPoint.X - previousSpan, currentPoint.Y - nextSpan);
            _linesOwner.NextLineSeries.Insert(e.NewPointIndex, currentPoint.X + previousSpan, currentPoint.Y + nextSpan);
        }

        private void pointEdited(object sender, PointEditedEventArgs e)
        {
            if (_camTablePositionMode.IsBothAbsolute == false)
            {
                resetPoints();
                return;
            }

            // Edits to the first or last point rebuild everything instead of patching one index.
            if (e.PointIndex == _chartPoints.TablePoints.LastIndex()
                || e.PointIndex == 0)
            {
                resetPoints();
                return;
            }

            var currentPoint = _chartPoints.TablePoints[e.PointIndex];
            var previousSpan = _chartPoints.GetXProfileSpan();
            var nextSpan = _chartPoints.GetYProfileSpan();

            // Values are written straight into the value lists, so ForceUpdateSeriesOnChart is
            // then called on both series to show them.
            _linesOwner.PreviousLineSeries.XValues[e.PointIndex] = currentPoint.X - previousSpan;
            _linesOwner.PreviousLineSeries.YValues[e.PointIndex] = currentPoint.Y - nextSpan;

            _linesOwner.NextLineSeries.XValues[e.PointIndex] = currentPoint.X + previousSpan;
            _linesOwner.NextLineSeries.YValues[e.PointIndex] = currentPoint.Y + nextSpan;
            _linesOwner.PreviousLineSeries.ForceUpdateSeriesOnChart();
            _linesOwner.NextLineSeries.ForceUpdateSeriesOnChart();
        }

        private void pointRemoved(int removedIndex)
        {
            if (_camTablePositionMode.IsBothAbsolute == false)
            {
                resetPoints();
                return;
            }

            // The table has already lost the point, so an index equal to the new Count means the
            // last point went: e.g. 5 points, index 4 removed, Count is 4, full rebuild.
            if (removedIndex == _chartPoints.TablePoints.Count)
            {
                resetPoints();
                return;
            }

            // Otherwise the same index is dropped from both series, keeping them aligned with the
            // table.
            _linesOwner.PreviousLineSeries.RemoveAt(removedIndex);
            _linesOwner.NextLineSeries.RemoveAt(removedIndex);
        }

        private void batchPointsRemoved(object sender, BatchPointsRemovedArgs e)
        {
            if (_camTablePositionMode.IsBothAbsolute == false)
            {
                resetPoints();
                return;
            }

            // Only a single deletion is patched, by reusing pointRemoved; several deletions
            // rebuild.
            if (e.DeletedIndexes.Count == 1)
            {
                pointRemoved(e.DeletedIndexes[0]);
            }
            else
            {
                resetPoints();
            }
        }
    }
}
