/*
 * Carries the index of an edited table point to PointEdited handlers.
 */
using System;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class PointEditedEventArgs : EventArgs
    {
        public PointEditedEventArgs(int pointIndex)
        {
            PointIndex = pointIndex;
        }

        public int PointIndex { get; }
    }
}
