using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class UIElementExtensions
    {
        /// <summary>
        /// The element must already be laid out; with a zero RenderSize there is nothing to draw.
        /// </summary>
        public static RenderTargetBitmap GetBitmap(this UIElement element)
        {
            var visualSize = new Rect(element.RenderSize); // you can have the actual size of the visual


            var drawingVisual = new DrawingVisual(); // create a drawing visual

            // using the visual drawing context, draw the window background on the required size
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                // Drawing through a VisualBrush at the origin keeps the element's offset within
                // its parent out of the image.
                drawingContext.DrawRectangle(new VisualBrush(element), null, visualSize);
            }

            // At 96 DPI one pixel equals one device-independent unit. Fractional sizes are
            // truncated, so a width of 100.7 gives 100 pixels.
            var renderTarget = new RenderTargetBitmap((int)visualSize.Width, (int)visualSize.Height, 96.0, 96.0,
                PixelFormats.Default);
            renderTarget.Render(drawingVisual);
            return renderTarget;

        }
    }
}
