/*
 * An adorner that paints a snapshot of another control over the adorned element, sized to that
 * control when it is assigned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace RennoLix.KINGSTAR.AppCore
{
    public class MirrorAdorner : Adorner
    {
        private Control _mirrorTarget;
        private Rect _mirrorRect;

        public MirrorAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Hit testing is off, so mouse input passes through the overlay to the elements
            // beneath.
            IsHitTestVisible = false;
        }

        public Control MirrorTarget
        {
            get
            {
                return _mirrorTarget;
            }
            set
            {
                _mirrorTarget = value;
                // RenderSize is captured once here, so later resizing of the target does not
                // change the drawn rectangle. A null value throws.
                _mirrorRect = new Rect(_mirrorTarget.RenderSize);
            }
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawImage(MirrorTarget.GetBitmap(), _mirrorRect);
        }

    }
}
