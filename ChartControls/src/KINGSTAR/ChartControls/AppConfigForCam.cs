/*
 * Holds a cam chart anti-aliasing flag and a position decimal-place count.
 */
namespace RennoLix.KINGSTAR.ChartControls
{
    public class AppConfigForCam
    {
        public bool CamChartAntiAliasing { get; set; }

        public int CamPositionDecimalPlaceCount { get; set; }
    }
}
