/*
 * Extension helpers: one converts a GDI+ icon into a WPF image source, and the other counts the
 * newline-separated lines in a string.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Rtx64ControlPanel
{
    internal static class IconExtensions
    {
        public static ImageSource ToImageSource(this Icon icon)
        {
            var bitmap = icon.ToBitmap();
            var hBitmap = bitmap.GetHbitmap();

            var wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // GetHbitmap creates a GDI bitmap that the caller must free once the WPF source has
            // been made.
            NativeMethods.DeleteObject(hBitmap);

            return wpfBitmap;
        }

        public static int LineCount(this string str)
        {
            // Splitting on '\n' counts pieces, so "a\nb" gives 2, an empty string gives 1 and a
            // trailing newline adds one.
            var lines = str.Split('\n');
            return lines.Length;
        }
    }
}
