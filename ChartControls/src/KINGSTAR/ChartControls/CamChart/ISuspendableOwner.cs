/*
 * Settable SciChart suspendable; callers wrap batches of series changes in its SuspendUpdates.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using SciChart.Core.Framework;

    public interface ISuspendableOwner
    {
        ISuspendable Suspendable { get; set; }
    }
}
