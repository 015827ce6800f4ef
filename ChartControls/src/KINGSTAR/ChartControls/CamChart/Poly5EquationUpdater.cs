/*
 * Keeps each table point's PreviousToThisLine, the quintic from the previous point to it, in step
 * with point changes, then raises EquationUpdated so listeners can redraw. When IsBothAbsolute
 * holds, only the segments touching the changed position are recomputed; otherwise every segment
 * from that position to the end is. StartListening must be called once, since each call adds
 * another subscription to every notifier event. Point 0 has no incoming segment, so its equation
 * is not set by this class.
 */
using System;
using System.Linq;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class Poly5EquationUpdater : IPoly5EquationUpdater
    {
        private readonly IChartPoints _chartPoints;
        private readonly IPointsChangeNotifier _pointsChangeNotifier;
        private readonly ICamTablePositionMode _camTablePositionMode;

        public Poly5EquationUpdater(IChartPoints chartPoints, 
            IPointsChangeNotifier pointsChangeNotifier,
            ICamTablePositionMode camTablePositionMode)
        {
            _chartPoints = chartPoints ?? throw new ArgumentNullException();
            _pointsChangeNotifier = pointsChangeNotifier ?? throw new ArgumentNullException();
            _camTablePositionMode = camTablePositionMode ?? throw new ArgumentNullException();
        }

        public void StartListening()
        {
            _pointsChangeNotifier.PointAdded += pointAdded;
            _pointsChangeNotifier.PointRemoved += pointRemoved;
            _pointsChangeNotifier.PointEdited += pointEdited;
            _pointsChangeNotifier.PointsReset += pointsReset;
            _pointsChangeNotifier.BatchPointsRemoved += batchPointsRemoved;
        }

        private void pointsReset(object sender, EventArgs e)
        {
            // Recomputes every segment from point 1 on; with fewer than two points the loop does
            // nothing, yet EquationUpdated is still raised.
            for (int i = 1; i < _chartPoints.TablePoints.Count; i++)
            {
                _chartPoints.TablePoints[i].PreviousToThisLine = calculatePoly5(
                    _chartPoints.TablePoints[i - 1], 
                    _chartPoints.TablePoints[i]);
            }

            RaiseEquationUpdated();

        }

        private void pointAdded(object sender, PointAddedEventArgs e)
        {
            // A lone first point has no segment; when point 0 is added ahead of others in absolute
            // mode, the incoming-segment update returns at once and only the segment to point 1 is
            // built.
            if (e.NewPointIndex < 1 && _chartPoints.TablePoints.Count < 2)
            {
                return;
            }

            if (_camTablePositionMode.IsBothAbsolute)
            {
                UpdatePreviousToTargetCurve(e.NewPointIndex);
                // The last point has no following segment to rebuild.
                if (e.NewPointIndex < _chartPoints.TablePoints.LastIndex())
                {
                    UpdateTargetToNextCurve(e.NewPointIndex);
                }
            }
            else
            {
                UpdateCurvesIncludeAndAfter(e.NewPointIndex);
            }

            RaiseEquationUpdated();
        }

        private void pointEdited(object sender, PointEditedEventArgs e)
        {
            if (_camTablePositionMode.IsBothAbsolute)
            {
                // Editing point i changes the segment leaving it and the one ending at it; each is
                // recomputed only when it exists.
                if (e.PointIndex < _chartPoints.TablePoints.LastIndex())
                {
                    UpdateTargetToNextCurve(e.PointIndex);
                }

                if (e.PointIndex > 0)
                {
                    UpdatePreviousToTargetCurve(e.PointIndex);
                }
            }
            else
            {
                 UpdateCurvesIncludeAndAfter(e.PointIndex);
            }

            RaiseEquationUpdated();
        }

        private void pointRemoved(object sender, PointRemovedEventArgs e)
        {
            // Removing point 0 or the former last point returns without recomputing or raising
            // EquationUpdated.
            if (e.RemovedPointIndex < 1)
            {
                return;
            }

            if (e.RemovedPointIndex > _chartPoints.TablePoints.LastIndex())
            {
                return;
            }

            // The point that followed the removed one now sits at the same index, so its segment
            // starts at index minus 1; e.g. removing point 2 of points 0 to 4 rebuilds the segment
            // from point 1 to the former point 3.
            if (_camTablePositionMode.IsBothAbsolute)
            {
                UpdatePreviousToTargetCurve(e.RemovedPointIndex);
            }
            else
            {
                UpdateCurvesIncludeAndAfter(e.RemovedPointIndex);
            }

            RaiseEquationUpdated();
        }

        private void batchPointsRemoved(object sender, BatchPointsRemovedArgs e)
        {
            if (_camTablePositionMode.IsBothAbsolute)
            {
                foreach (var idx in e.AffectedIndexes)
                {
                    UpdatePreviousToTargetCurve(idx);
                }
            }
            else
            {
                // The smallest deleted index is where shifted points begin; an empty list falls
                // back to recomputing only the last segment, and an index past the remaining
                // points recomputes nothing.
                var firstDeletedIdx = e.DeletedIndexes.Count == 0 ? _chartPoints.TablePoints.LastIndex() : e.DeletedIndexes.Min();
                if (firstDeletedIdx <= _chartPoints.TablePoints.LastIndex())
                {
                    UpdateCurvesIncludeAndAfter(firstDeletedIdx);
                }
            }

            RaiseEquationUpdated();
        }

        public void UpdatePreviousToTargetCurve(int index)
        {
            if (index == 0)
            {
                return;
            }

            _chartPoints.TablePoints[index].PreviousToThisLine = calculatePoly5(
                _chartPoints.TablePoints[index - 1],
                _chartPoints.TablePoints[index]);
        }

        private void UpdateTargetToNextCurve(int index)
        {
            _chartPoints.TablePoints[index + 1].PreviousToThisLine = calculatePoly5(
                _chartPoints.TablePoints[index],
                _chartPoints.TablePoints[index + 1]);
        }

        /// <summary>
        /// Converts both points to WPF Point values for the equation calculator.
        /// </summary>
        private CurveEquation.Poly5WithOffset calculatePoly5(IPointXYInfo previous, IPointXYInfo current)
        {
            return CurveEquation.Poly5EquationCalculator.GetPoly5WithOffset(
                new Point(previous.X, previous.Y), new Point(current.X, current.Y));
        }

        public event EventHandler<EventArgs> EquationUpdated;

        private void RaiseEquationUpdated()
        {
            EquationUpdated?.Invoke(this, new EventArgs());
        }

        private void UpdateCurvesIncludeAndAfter(int pointIndex)
        {
            // Recomputes each segment from pointIndex to the end; index 0 is skipped by
            // UpdatePreviousToTargetCurve.
            for(var curveIdx = pointIndex; curveIdx < _chartPoints.TablePoints.Count; curveIdx++)
            {
                UpdatePreviousToTargetCurve(curveIdx);
            }
        }
    }
}
