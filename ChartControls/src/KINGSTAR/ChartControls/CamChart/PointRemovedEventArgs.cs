/*
 * Carries a removed point's index and an IsLastPoint flag; CurvePointsUpdateTrigger redraws on the
 * flag and Poly5EquationUpdater uses the index.
 */
using System;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class PointRemovedEventArgs : EventArgs
    {
        public PointRemovedEventArgs(int removedPointIndex, bool isLastPoint)
        {
            RemovedPointIndex = removedPointIndex;
            IsLastPoint = isLastPoint;
        }

        public int RemovedPointIndex { get; }
        public bool IsLastPoint { get; }
    }
}
