/*
 * Replaces the points using arrays of master values and slave values.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using RennoLix.KINGSTAR.CurveEquation;

    public interface IChartPointsReseter
    {
        void ResetPoints(double[] masterValues, double[] slaveValues);
    }
}
