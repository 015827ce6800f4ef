/*
 * Starts zooming the chart to fit after each reset of points.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface IZoomToFitTrigger
    {
        void StartListening();
    }
}
