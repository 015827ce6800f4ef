/*
 * Creates the shared point series, named with the chart's data-series constant and set to reject
 * unsorted X, plus a line view model that draws it; both the chart view model and the point
 * repository take these from IChartData.
 */
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class ChartData : IChartData
    {
        public ChartData()
        {
            DataSeries = new XyDataSeries<double, double>()
            {
                SeriesName = ChartControlVM.DATA_POINT_SERIES,
                AcceptsUnsortedData = false,
            };
            DataLine = new LineRenderableSeriesViewModel
            {
                DataSeries = DataSeries,
            };
        }

        public XyDataSeries<double, double> DataSeries { get; }

        public LineRenderableSeriesViewModel DataLine { get; }
    }
}
