/*
 * Recomputes curve points for an X range, or clears them all.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface ICurvePointsUpdater
    {
        void UpdatePoints(double xMin, double xMax);

        void ClearPoints();
    }
}
