using SciChart.Charting.Model.DataSeries;

namespace RennoLix.KINGSTAR.ChartControls
{
    public static class CamChartHelper
    {
        /// <summary>
        /// 가끔 찌그러져 보이는 경우가 있는데 이를 방지. 
        /// 첫 Point를 한 번 더 넣었다가 다시 빼면 강제로 Update 된다.
        /// </summary>
        public static void ForceUpdateSeriesOnChart(this IDataSeries series)
        {
            var lineSeries = series as XyDataSeries<double, double>;
            var point = new
            {
                x = lineSeries.XValues[0],
                y = lineSeries.YValues[0]
            };
            
            // The count and content end up unchanged. Only the change notifications from the
            // insert and the remove are wanted.
            lineSeries.Insert(0, point.x, point.y);
            lineSeries.RemoveAt(0);
        }
    }
}
