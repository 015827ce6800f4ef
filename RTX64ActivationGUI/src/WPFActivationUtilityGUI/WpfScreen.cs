using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace WPFActivationUtilityGUI
{
    /// <summary>
    /// The screen a window is on (the primary one before the window has a handle).
    /// </summary>
    internal class WpfScreen
    {
        private readonly Screen _screen;

        private WpfScreen(Screen screen)
        {
            _screen = screen;
        }

        public static WpfScreen GetScreenFrom(Window window)
        {
            return new WpfScreen(Screen.FromHandle(new WindowInteropHelper(window).Handle));
        }

        public Rect WorkingArea => new Rect(_screen.WorkingArea.X, _screen.WorkingArea.Y, _screen.WorkingArea.Width, _screen.WorkingArea.Height);
    }
}
