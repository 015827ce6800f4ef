/*
 * Events for points added, removed singly or in batches, edited or reset; the pre/post line and
 * velocity ratio updaters subscribe to all five.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System;

    public interface IPointsChangeNotifier
    {
        event EventHandler<PointAddedEventArgs> PointAdded;

        event EventHandler<PointRemovedEventArgs> PointRemoved;

        event EventHandler<PointEditedEventArgs> PointEdited;

        event EventHandler PointsReset;

        event EventHandler<BatchPointsRemovedArgs> BatchPointsRemoved;
    }
}
