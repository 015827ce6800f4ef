/*
 * Holds the series for the profile copies shifted back and forward by one span, with a suspendable
 * for batching.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using SciChart.Charting.Model.DataSeries;
    using SciChart.Core.Framework;

    public interface IPrePostProfileLinesOwner : ISuspendableOwner
    {
        XyDataSeries<double, double> PreviousLineSeries { get; }

        XyDataSeries<double, double> NextLineSeries { get; }
    }
}
