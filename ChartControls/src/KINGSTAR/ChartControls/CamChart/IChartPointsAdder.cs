/*
 * Inserts a point with given master and slave values at an index, returning it.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using RennoLix.KINGSTAR.CurveEquation;

    public interface IChartPointsAdder
    {
        ITablePoint InsertPoint(double masterValue, double slaveValue, int pointIndex);
    }
}
