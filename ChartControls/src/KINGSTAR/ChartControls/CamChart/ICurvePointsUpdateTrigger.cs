/*
 * Single StartListening entry point, as in the other listening updaters here.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface ICurvePointsUpdateTrigger
    {
        void StartListening();
    }
}
