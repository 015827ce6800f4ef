using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Extends the window frame into the whole client area where desktop composition is on;
    /// elsewhere the window keeps its plain frame.
    /// </summary>
    internal static class Glass
    {
        internal static bool ExtendGlassFrame(Window window)
        {
            try
            {
                if (!NativeMethods.DwmIsCompositionEnabled())
                {
                    return false;
                }
                var hwnd = new WindowInteropHelper(window).Handle;
                if (hwnd == IntPtr.Zero)
                {
                    return false;
                }
                window.Background = Brushes.Transparent;
                HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;
                var margins = new NativeMethods.Margins { Left = -1, Right = -1, Top = -1, Bottom = -1 };
                NativeMethods.DwmExtendFrameIntoClientArea(hwnd, ref margins);
                return true;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
        }
    }
}
