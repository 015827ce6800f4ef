/*
 * Holds a settable zoomer, which ZoomToFitTrigger reads each time points are reset.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface IChartZoomerOwner
    {
        IChartZoomer ChartZoomer { get; set; }
    }
}
