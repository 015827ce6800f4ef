using System;
using System.Linq;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public partial class CurvePointsUpdater
    {
        /// <summary>
        /// Redraws the three curves between xMin and xMax, limited to the previous, current and
        /// next cycles, with about CURVE_POINT_COUNT samples across the range. With fewer than
        /// two points, or an empty range, the curves are cleared.
        /// </summary>
        public void UpdatePoints(double xMin, double xMax)
        {
            clearPointsToAdd();

            var tablePoints = _chartPoints.TablePoints;
            if (tablePoints.Count < 2)
            {
                updatePointsToSeries();
                return;
            }

            _profileXSpan = _chartPoints.GetXProfileSpan();
            _profileYSpan = _chartPoints.GetYProfileSpan();
            _profileXMax = tablePoints.Last().X;
            _previousProfileXMin = tablePoints[0].X - _profileXSpan;
            _nextProfileXMax = _profileXMax + _profileXSpan;

            var minXToDraw = Math.Max(xMin, _previousProfileXMin);
            var maxXToDraw = Math.Min(xMax, _nextProfileXMax);
            if (maxXToDraw <= minXToDraw)
            {
                updatePointsToSeries();
                return;
            }

            _pointXInterval = (maxXToDraw - minXToDraw) / CURVE_POINT_COUNT;
            addPointsToLists(minXToDraw, maxXToDraw);
            updatePointsToSeries();
        }

        /// <summary>
        /// Adds a sample at x on the segment that ends at the given tiled table point: that point's
        /// equation, shifted into the cycle x lies in.
        /// </summary>
        private void addCurvePoint(double x, int nextAllProfilesIndex, double nextAllProfilesX)
        {
            var tablePoint = _chartPoints.TablePoints[getCurrentProfileTablePointIdx(nextAllProfilesIndex)];
            var profile = getProfile(x);
            var equation = tablePoint.PreviousToThisLine;
            var y = equation == null
                ? tablePoint.Y
                : CurveYGetter.GetY(x, new ProfileInfo(profile, _profileXSpan, _profileYSpan), equation);
            addCurvePointCore(x, y, profile);
        }
    }
}
