/*
 * Two helpers that stop the main window from taking mouse input while asynchronous work runs, and
 * an adorner that paints a count inside a green circle at an element's top-right corner.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.API;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Globalization;

namespace KsTuning
{
    public class UiHelper
    {

        /// <summary>
        /// Clicks landing in the 200 ms after a stop are not delivered, so a quick repeat click is
        /// dropped.
        /// </summary>
        public static async Task DisableHitTestAfterStopClicked()
        {
            Locator.MainWindow.IsHitTestVisible = false;

            await Task.Delay(200);

            Locator.MainWindow.IsHitTestVisible = true;
        }

        public static async Task DisableHitTestAndInvoke(Func<Task> action)
        {
            Locator.MainWindow.IsHitTestVisible = false;

            // If action throws, the exception leaves the method here and the window stays
            // non-hit-testable.
            await action.Invoke();

            Locator.MainWindow.IsHitTestVisible = true;            
        }
    }

    public class UnreadBubble : Adorner
    {
        private int? _count = null;

        public UnreadBubble(UIElement adornedElement, int count)
            : base(adornedElement)
        {
            _count = count;
            // The badge ignores hit testing so clicks pass through to the adorned element.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!_count.HasValue)
            {
                return;
            }

            Rect adornedElementRect = new Rect(AdornedElement.DesiredSize);
            // The circle's centre sits 5 px inside the top-right corner of the element's desired
            // size, so the circle extends past that corner.
            Point point = new Point(adornedElementRect.Right - 5, adornedElementRect.Top + 5);
            var color = Color.FromRgb(40, 186, 116);
            SolidColorBrush renderBrush = new SolidColorBrush(color);
            Pen renderPen = new Pen(new SolidColorBrush(Color.FromRgb(40, 186, 116)), 1);

            // Radius and font size follow the digit count: 7 gives radius 9 and font 11, 42 gives
            // radius 10 and font 10, 150 gives radius 11 and font 10.
            var radius = _count < 10 ? 9 : (_count < 100 ? 10 : 11);

            drawingContext.DrawEllipse(renderBrush, renderPen, point, radius, radius);

            FormattedText _formatttedText = new FormattedText(_count.ToString(),
                 new CultureInfo("en-us"),
                 FlowDirection.LeftToRight,
                 new Typeface("Segoe UI"),
                 _count < 10 ? 11 : 10,
                 Brushes.White);

            // Offsetting by half the text's width and height centres the digits on the circle's
            // centre.
            var textPoint = new Point(point.X - _formatttedText.WidthIncludingTrailingWhitespace / 2, point.Y - _formatttedText.Height / 2);

            drawingContext.DrawText(_formatttedText, textPoint);
        }
    }
}
