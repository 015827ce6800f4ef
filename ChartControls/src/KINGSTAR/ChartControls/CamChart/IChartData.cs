/*
 * Exposes a double-valued SciChart XY data series together with a line renderable series view
 * model.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using SciChart.Charting.Model.ChartSeries;
    using SciChart.Charting.Model.DataSeries;

    public interface IChartData
    {
        XyDataSeries<double, double> DataSeries { get; }

        LineRenderableSeriesViewModel DataLine { get; }
    }
}
