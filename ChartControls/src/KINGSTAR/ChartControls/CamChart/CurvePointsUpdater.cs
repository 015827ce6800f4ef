/*
 * Builds the plotted points of a repeating cam curve for three side-by-side profiles: the current
 * table, a previous copy shifted by minus the profile X and Y spans, and a next copy shifted by
 * plus those spans. addPointsToLists walks one combined array of all three profiles' table X
 * values between the drawing bounds. It adds each table point and evenly spaced interpolated
 * points into one X/Y list pair per profile. updatePointsToSeries then replaces the owner's three
 * series with those lists. The span, limit and interval fields hold state that the point and
 * profile helpers read on every call.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public partial class CurvePointsUpdater : ICurvePointsUpdater
    {
        /// <summary>
        /// Serves here as the initial capacity of the six buffers, not as a limit on how many
        /// points they hold.
        /// </summary>
        private const int CURVE_POINT_COUNT = 1000;

        private double _profileXMax;
        private double _profileXSpan;
        private double _profileYSpan;
        private double _nextProfileXMax;
        private double _previousProfileXMin;
        /// <summary>
        /// Step between interpolated X values; interpolateCurve needs it positive for its loop to
        /// end.
        /// </summary>
        private double _pointXInterval;

        private readonly IChartPoints _chartPoints;
        private readonly ICurvePointsOwner _curvePointsOwner;

        /// <summary>
        /// Buffers for one update pass, an X list and a Y list per profile; clearPointsToAdd
        /// empties them and updatePointsToSeries copies them into the series.
        /// </summary>
        private readonly List<double> _currentProfileCurveXVals = new List<double>(CURVE_POINT_COUNT);
        private readonly List<double> _currentProfileCurveYVals = new List<double>(CURVE_POINT_COUNT);
        private readonly List<double> _previousProfileCurveXVals = new List<double>(CURVE_POINT_COUNT);
        private readonly List<double> _previousProfileCurveYVals = new List<double>(CURVE_POINT_COUNT);
        private readonly List<double> _nextProfileCurveXVals = new List<double>(CURVE_POINT_COUNT);
        private readonly List<double> _nextProfileCurveYVals = new List<double>(CURVE_POINT_COUNT);

        public CurvePointsUpdater(IChartPoints chartPoints, ICurvePointsOwner curvePointsOwner)
        {
            _chartPoints = chartPoints ?? throw new ArgumentNullException();
            _curvePointsOwner = curvePointsOwner ?? throw new ArgumentNullException();
        }

        private void addPointsToLists(double minXToDraw, double maxXToDraw)
        {
            // The first combined X above minXToDraw starts the walk; if there is none, the range
            // lies past every profile and an exception is thrown. The end is the first X above
            // maxXToDraw, or LastIndex() + 1 when there is none, so the loop then runs to the
            // array's end.
            var allProfilesTablePointX = getAllProfilesTablePointX();
            var startIdxOfAllProfilesTablePoints = allProfilesTablePointX.FirstIndexGreater(minXToDraw);

            if (!startIdxOfAllProfilesTablePoints.HasValue)
            {
                throw new Exception();
            }

            var endIdxToAddAllProfilesTablePoints = allProfilesTablePointX.FirstIndexGreater(maxXToDraw);

            if (!endIdxToAddAllProfilesTablePoints.HasValue)
            {
                endIdxToAddAllProfilesTablePoints = allProfilesTablePointX.LastIndex() + 1;
            }

            // Starts the curve exactly at minXToDraw, fills up to the first table point and adds
            // that point; the interpolated points carry the index and X of the table point that
            // closes their segment.
            addCurvePoint(minXToDraw, startIdxOfAllProfilesTablePoints.Value, allProfilesTablePointX[startIdxOfAllProfilesTablePoints.Value]);
            interpolateCurve(minXToDraw, allProfilesTablePointX[startIdxOfAllProfilesTablePoints.Value], startIdxOfAllProfilesTablePoints.Value, allProfilesTablePointX[startIdxOfAllProfilesTablePoints.Value]);
            addCurvePoint(startIdxOfAllProfilesTablePoints.Value);

            var currentAllProfilesIdx = startIdxOfAllProfilesTablePoints.Value;
            var nextAllProfilesIdx = currentAllProfilesIdx + 1;
            // Each step fills the gap between two consecutive combined X values and then adds the
            // right-hand table point, so interpolation never duplicates a table point.
            while (nextAllProfilesIdx < endIdxToAddAllProfilesTablePoints)
            {
                interpolateCurve(allProfilesTablePointX[currentAllProfilesIdx], allProfilesTablePointX[nextAllProfilesIdx], nextAllProfilesIdx, allProfilesTablePointX[nextAllProfilesIdx]);
                addCurvePoint(nextAllProfilesIdx);
                currentAllProfilesIdx++;
                nextAllProfilesIdx++; 
            }

            // Draws the partial segment from the last added table point up to maxXToDraw, still
            // tied to the following table point; skipped when the walk reached the array's end.
            if (nextAllProfilesIdx < allProfilesTablePointX.Length)
            {
                interpolateCurve(allProfilesTablePointX[currentAllProfilesIdx], maxXToDraw, nextAllProfilesIdx, allProfilesTablePointX[nextAllProfilesIdx]);
            }
        }

        /// <summary>
        /// Adds points at startX plus whole multiples of the interval, strictly below endX, so
        /// neither end is added here; e.g. startX 10, endX 40 and interval 10 add 20 and 30.
        /// </summary>
        private void interpolateCurve(double startX, double endX, int nextAllProfilesIndex, double nextAllProfilesX)
        {
            double nextInterpolatedX = startX + _pointXInterval;
            while (nextInterpolatedX < endX)
            {
                addCurvePoint(nextInterpolatedX, nextAllProfilesIndex, nextAllProfilesX);
                nextInterpolatedX += _pointXInterval;
            }
        }

        /// <summary>
        /// Lays out three blocks of N X values: previous (X minus span), current, next (X plus
        /// span). E.g. X 10, 90, 200 with span 360 gives -350, -270, -160, 10, 90, 200, 370, 450,
        /// 560. getProfile(int) and getCurrentProfileTablePointIdx rely on this order.
        /// </summary>
        private double[] getAllProfilesTablePointX()
        {
            var list = new double[_chartPoints.TablePoints.Count * 3];
            int currentXOffset = _chartPoints.TablePoints.Count;
            int nextXOffset = _chartPoints.TablePoints.Count * 2;
            for (int i = 0; i < _chartPoints.TablePoints.Count; i++)
            {
                double x = _chartPoints.TablePoints[i].X;
                list[i] = x - _profileXSpan;
                list[i + currentXOffset] = x;
                list[i + nextXOffset] = x + _profileXSpan;
            }

            return list;
        }

        private void clearPointsToAdd()
        {
            _currentProfileCurveXVals.Clear();
            _currentProfileCurveYVals.Clear();
            _previousProfileCurveXVals.Clear();
            _previousProfileCurveYVals.Clear();
            _nextProfileCurveXVals.Clear();
            _nextProfileCurveYVals.Clear();
        }

        /// <summary>
        /// With a null Suspendable the using statement gets a null resource and the clear and
        /// append run unsuspended; otherwise the series are cleared and refilled while updates are
        /// suspended, so the empty intermediate state is not drawn.
        /// </summary>
        private void updatePointsToSeries()
        {
            // Suspend update temporary
            using (_curvePointsOwner.Suspendable?.SuspendUpdates())
            {
                clearCurvePoints();

                _curvePointsOwner.CurrentCurveSeries.Append(_currentProfileCurveXVals, _currentProfileCurveYVals);
                _curvePointsOwner.PreviousCurveSeries.Append(_previousProfileCurveXVals, _previousProfileCurveYVals);
                _curvePointsOwner.NextCurveSeries.Append(_nextProfileCurveXVals, _nextProfileCurveYVals);
            }
        }

        private void clearCurvePoints()
        {
            _curvePointsOwner.CurrentCurveSeries.Clear();
            _curvePointsOwner.PreviousCurveSeries.Clear();
            _curvePointsOwner.NextCurveSeries.Clear();
        }

        private void addCurvePoint(int allProfilesTablePointIndex)
        {
            // Maps a combined index back to its table point and profile, then shifts it by the
            // spans; e.g. with 3 points, index 7 is table point 1 in the Next profile, plotted at
            // X + XSpan, Y + YSpan.
            var tablePoint = _chartPoints.TablePoints[getCurrentProfileTablePointIdx(allProfilesTablePointIndex)];
            var profile = getProfile(allProfilesTablePointIndex);

            double xOffset, yOffset, x;
            switch (profile)
            {
                case ProfileType.Current:
                    x = tablePoint.X;
                    var currentY = tablePoint.Y;
                    xOffset = x;
                    yOffset = currentY;
                    break;

                case ProfileType.Previous:
                    x = tablePoint.X - _profileXSpan;
                    var prevY = tablePoint.Y - _profileYSpan;
                    xOffset = x;
                    yOffset = prevY;
                    break;

                case ProfileType.Next:
                    x = tablePoint.X + _profileXSpan;
                    var nextY = tablePoint.Y + _profileYSpan;
                    xOffset = x;
                    yOffset = nextY;
                    break;

                default:
                    throw new NotSupportedException();
            }

            addCurvePointCore(xOffset, yOffset, profile);
        }

        /// <summary>
        /// A point with an unrecognised profile is dropped without error, whereas addCurvePoint
        /// throws for one.
        /// </summary>
        private void addCurvePointCore(double x, double y, ProfileType profile)
        {
            switch (profile)
            {
                case ProfileType.Current:
                    _currentProfileCurveXVals.Add(x);
                    _currentProfileCurveYVals.Add(y);
                    break;

                case ProfileType.Previous:
                    _previousProfileCurveXVals.Add(x);
                    _previousProfileCurveYVals.Add(y);
                    break;

                case ProfileType.Next:
                    _nextProfileCurveXVals.Add(x);
                    _nextProfileCurveYVals.Add(y);
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Modulo the table count turns any combined index into its table index; the count must be
        /// non-zero.
        /// </summary>
        private int getCurrentProfileTablePointIdx(int nextAllProfilesTablePointIndex)
        {
            return nextAllProfilesTablePointIndex % _chartPoints.TablePoints.Count;
        }

        /// <summary>
        /// Indexes 0 to N-1 belong to the previous profile, N to 2N-1 to the current one, 2N onward
        /// to the next.
        /// </summary>
        private ProfileType getProfile(int allProfileTablePointIndex)
        {
            if (allProfileTablePointIndex < _chartPoints.TablePoints.Count)
            {
                return ProfileType.Previous;
            }

            return allProfileTablePointIndex < _chartPoints.TablePoints.Count * 2 ? ProfileType.Current : ProfileType.Next;
        }

        /// <summary>
        /// X outside the previous minimum and next maximum throws; below the first table X is
        /// previous, up to _profileXMax inclusive is current, above that is next.
        /// </summary>
        private ProfileType getProfile(double x)
        {
            if (x < _previousProfileXMin || x > _nextProfileXMax)
            {
                throw new ArgumentOutOfRangeException();
            }
            return x < _chartPoints.TablePoints[0].X ? ProfileType.Previous : x <= _profileXMax ? ProfileType.Current : ProfileType.Next;
        }

        /// <summary>
        /// Clears the owner's series; the buffered lists keep their contents.
        /// </summary>
        public void ClearPoints()
        {
            clearCurvePoints();
        }
    }
}
