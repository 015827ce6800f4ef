using System.Windows;
using System.Windows.Interop;

namespace Rtx64LatencyView
{
    // (MARGINS in dwmapi.h)
    struct MARGINS
    {
        /// <summary>
        /// Field order and int widths must match the native MARGINS layout, since the struct is
        /// passed to DWM as-is.
        /// </summary>
        public int CxLeftWidth;      // width of left border that retains its size
        public int CxRightWidth;     // width of right border that retains its size
        public int CyTopHeight;      // height of top border that retains its size
        public int CyBottomHeight;   // height of bottom border that retains its size
    };
}
