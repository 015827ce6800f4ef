/*
 * Converts a GDI+ Icon to a WPF ImageSource through its native handle; Int32Rect.Empty takes the
 * whole icon.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPFActivationUtilityGUI
{
    internal static class IconExtensions
    {
        public static ImageSource ToImageSource(this Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
