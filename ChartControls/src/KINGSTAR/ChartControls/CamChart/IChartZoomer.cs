/*
 * Fits the chart view to its data; ZoomToFitTrigger calls it after resets.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface IChartZoomer
    {
        void ZoomToFit();
    }
}
