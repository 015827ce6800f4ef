/*
 * Owns three double-valued XY series, for the current curve and the curves before and after it,
 * plus a suspendable for batching updates.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using SciChart.Charting.Model.DataSeries;
    using SciChart.Core.Framework;

    public interface ICurvePointsOwner : ISuspendableOwner
    {
        XyDataSeries<double, double> CurrentCurveSeries { get; }

        XyDataSeries<double, double> PreviousCurveSeries { get; }

        XyDataSeries<double, double> NextCurveSeries { get; }
    }
}
