/*
 * Wraps a SciChart surface so that other code can request zoom-to-fit without holding the surface
 * itself.
 */
using SciChart.Charting.Visuals;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class ChartZoomer : IChartZoomer
    {
        private readonly SciChartSurface _sciChart;

        public ChartZoomer(SciChartSurface sciChart)
        {
            _sciChart = sciChart;
        }

        public void ZoomToFit()
        {
            _sciChart.ZoomExtents();
        }
    }
}
