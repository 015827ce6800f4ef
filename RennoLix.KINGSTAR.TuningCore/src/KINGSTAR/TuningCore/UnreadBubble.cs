/*
 * Adorner that draws a filled circle holding a count near the top-right corner of the adorned
 * element. It is not hit-testable, so the element underneath keeps receiving input.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    using System.Windows;
    using System.Windows.Media;

    public class UnreadBubble : System.Windows.Documents.Adorner
    {
        readonly int? _count;

        public UnreadBubble( UIElement adornedElement, int count )
            : base( adornedElement )
        {
            _count = count;
            IsHitTestVisible = false;     //关键：这样对原来的可视对象又不会影响（如Button的Click事件）
        }

        protected override void OnRender( DrawingContext drawingContext )
        {
            if ( !_count.HasValue )
                return;
            //绘制一个含未读数量的气泡（修饰元素本来就是覆盖于装饰元素之上的）
            var bubbleBounds = new Rect( this.AdornedElement.DesiredSize );
            // The centre sits 5 units in from the right and top edges of the element's
            // DesiredSize.
            var ellipseCenter = new Point( bubbleBounds.Right - 5, bubbleBounds.Top + 5 );
            var fillBrush = new SolidColorBrush( Color.FromRgb(40, 186, 116) );
            var borderPen = new Pen( new SolidColorBrush(Color.FromRgb(40, 186, 116)), 1 );
            // The radius grows with digit count: a count of 7 gives 9, 42 gives 10, and 150 gives
            // 11. The font drops from 11 to 10 at two digits.
            var r = _count < 10 ? 9 : _count < 100 ? 10 : 11;
            drawingContext.DrawEllipse( fillBrush, borderPen, ellipseCenter, r, r );
            var formattedText = new FormattedText( _count.ToString(),
                new System.Globalization.CultureInfo( "en-us" ), FlowDirection.LeftToRight,
                new Typeface( "Segoe UI" ), _count < 10 ? 11 : 10, Brushes.White,
                VisualTreeHelper.GetDpi(this).PixelsPerDip );
            // Subtracting half the text width and height centres the text on the circle's centre.
            var textLocation = new Point( ellipseCenter.X - formattedText.WidthIncludingTrailingWhitespace / 2,
                ellipseCenter.Y - formattedText.Height / 2 );
            drawingContext.DrawText( formattedText, textLocation );
        }
    }
}
