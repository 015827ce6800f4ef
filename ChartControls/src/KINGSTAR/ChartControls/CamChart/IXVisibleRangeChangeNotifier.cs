/*
 * Reports the chart's visible X bounds and raises an event whenever they change.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System;

    public interface IXVisibleRangeChangeNotifier
    {
        double MinVisibleX { get; }

        double MaxVisibleX { get; }

        event EventHandler<EventArgs> XVisibleRangeChanged;
    }
}
