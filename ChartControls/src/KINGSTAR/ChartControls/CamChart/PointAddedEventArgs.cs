/*
 * Carries the table index at which InsertPoint placed a new point, sent with the PointAdded event.
 */
using System;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class PointAddedEventArgs : EventArgs
    {
        public PointAddedEventArgs(int newPointIndex)
        {
            NewPointIndex = newPointIndex;
        }

        public int NewPointIndex { get; }
    }
}
