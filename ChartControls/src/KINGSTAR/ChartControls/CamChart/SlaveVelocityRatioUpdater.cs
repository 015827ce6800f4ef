/*
 * Keeps each table point's SlaveVelocityRatio equal to the slope from its predecessor: the change
 * in Y divided by the change in X. Point 0 has no predecessor and never gets a ratio here. A
 * change event recomputes only the points whose own position or whose predecessor moved. A reset
 * recomputes every point, and in both-relative mode every event is ignored.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System;
    using RennoLix.KINGSTAR.AppCore;
    using SciChart.Charting.Model.DataSeries;

    public class SlaveVelocityRatioUpdater : ISlaveVelocityRatioUpdater
    {
        private readonly IChartPoints _chartPoints;
        private readonly IPointsChangeNotifier _pointsChangeNotifier;
        private readonly ICamTablePositionMode _camTablePositionMode;

        public SlaveVelocityRatioUpdater(
            IChartPoints chartPoints,
            IPointsChangeNotifier pointsChangeNotifier,
            ICamTablePositionMode camTablePositionMode)
        {
            _chartPoints = chartPoints ?? throw new ArgumentNullException();
            _pointsChangeNotifier = pointsChangeNotifier ?? throw new ArgumentNullException();
            _camTablePositionMode = camTablePositionMode ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Call once; each call subscribes another set of handlers.
        /// </summary>
        public void StartListening()
        {
            _pointsChangeNotifier.PointAdded += pointAdded;
            _pointsChangeNotifier.PointRemoved += pointRemoved;
            _pointsChangeNotifier.BatchPointsRemoved += batchPointsRemoved;
            _pointsChangeNotifier.PointEdited += pointEdited;
            _pointsChangeNotifier.PointsReset += pointsReset;
        }

        private void pointsReset(object sender, EventArgs e)
        {
            if (_camTablePositionMode.IsBothRelative)
            {
                return;
            }

            // Starts at 1 because the ratio of point i uses point i - 1.
            for (var i = 1; i < _chartPoints.TablePoints.Count; i++)
            {
                _chartPoints.TablePoints[i].SlaveVelocityRatio = 
                    getSlaveVelocityRatio(_chartPoints.TablePoints[i-1], _chartPoints.TablePoints[i]);
            }
        }

        private void pointAdded(object sender, PointAddedEventArgs e)
        {
            if (_camTablePositionMode.IsBothRelative)
            {
                return;
            }

            // A point added at index 0 has no predecessor, so nothing is recomputed.
            if (e.NewPointIndex < 1)
            {
                return;
            }

            // The new point gets its ratio from its predecessor. The point after it, if any, gets
            // a new ratio because its predecessor changed.
            updatePreviousToCurrentRatio(e.NewPointIndex);

            if (e.NewPointIndex < _chartPoints.TablePoints.LastIndex())
            {
                updateCurrentToNextRatio(e.NewPointIndex);
            }
        }

        private void pointEdited(object sender, PointEditedEventArgs e)
        {
            if (_camTablePositionMode.IsBothRelative)
            {
                return;
            }

            // An edit changes both the slope into the next point and the slope into this one.
            if (e.PointIndex < _chartPoints.TablePoints.LastIndex())
            {
                updateCurrentToNextRatio(e.PointIndex);
            }

            if (e.PointIndex > 0)
            {
                updatePreviousToCurrentRatio(e.PointIndex);
            }
        }

        private void pointRemoved(object sender, PointRemovedEventArgs e)
        {
            if (_camTablePositionMode.IsBothRelative)
            {
                return;
            }

            // After removal, the index names the point that followed the removed one, whose
            // predecessor changed. Index 0, or an index past the end, leaves nothing to recompute.
            // E.g. removing index 2 of 5 recomputes the point now at 2 against the one at 1.
            if (e.RemovedPointIndex < 1)
            {
                return;
            }

            if (e.RemovedPointIndex > _chartPoints.TablePoints.LastIndex())
            {
                return;
            }

            updatePreviousToCurrentRatio(e.RemovedPointIndex);
        }

        private void batchPointsRemoved(object sender, BatchPointsRemovedArgs e)
        {
            if (_camTablePositionMode.IsBothRelative)
            {
                return;
            }

            // Each affected index is recomputed against its new predecessor, skipping index 0.
            foreach (var affectedIndex in e.AffectedIndexes)
            {
                if (affectedIndex > 0)
                {
                    updatePreviousToCurrentRatio(affectedIndex);
                }
            }
        }

        private void updatePreviousToCurrentRatio(int index)
            => _chartPoints.TablePoints[index].SlaveVelocityRatio
                = getSlaveVelocityRatio(_chartPoints.TablePoints[index - 1], _chartPoints.TablePoints[index]);

        private void updateCurrentToNextRatio(int index)
            => _chartPoints.TablePoints[index + 1].SlaveVelocityRatio
                = getSlaveVelocityRatio(_chartPoints.TablePoints[index], _chartPoints.TablePoints[index + 1]);

        /// <summary>
        /// E.g. previous (0, 0) and current (90, 45) give 0.5. Equal X values divide by zero, which
        /// for double gives infinity or NaN rather than an exception.
        /// </summary>
        private double getSlaveVelocityRatio(ITablePoint previous, ITablePoint current)
            => (current.Y - previous.Y) / (current.X - previous.X);
    }
}
