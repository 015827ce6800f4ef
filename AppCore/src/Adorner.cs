/*
 * Shows a templated overlay above a UIElement through three attached properties on Adorners:
 * Template, IsVisible and AdorderDataContext. Each change callback calls UpdateAdroner with the
 * new value and the other two current values. UpdateAdroner creates, refreshes or removes a
 * ControlAdorner in the element's adorner layer and records it in InternalAdorner. The
 * ControlAdorner hosts one Control built from the template. An AdornedPlaceholder inside that
 * template registers with the adorner during measure and takes the adorned element's size, and
 * during arrange the adorner shifts itself so the placeholder covers the adorned element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Marks the spot in an adorner template that should sit exactly over the adorned element.
    /// </summary>
    public class AdornedPlaceholder : FrameworkElement
    {
        public Adorner Adorner
        {
            get
            {
                // Walks up the visual parents until it meets an Adorner, so the placeholder may be
                // nested at any depth in the template; the result is null if no Adorner is found.
                Visual current = this;
                while (current != null && !(current is Adorner))
                {
                    current = (Visual)VisualTreeHelper.GetParent(current);
                }
                return current as Adorner;
            }
        }

        public FrameworkElement AdornedElement
        {
            get
            {
                return Adorner != null ? Adorner.AdornedElement as FrameworkElement : null;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Registering during measure means the ControlAdorner already knows its placeholder
            // when its ArrangeOverride calls UpdateLocation.
            var adornerWrapper = Adorner as ControlAdorner;
            if (adornerWrapper != null)
            {
                adornerWrapper.Placeholder = this;
            }

            var adornedElement = AdornedElement;
            // Uses the adorned element's last arranged size rather than the space offered, so for
            // a 120 by 30 button the placeholder asks for 120 by 30.
            return new Size(adornedElement.ActualWidth, adornedElement.ActualHeight);
        }
    }

    public class Adorners
    {
        public static readonly DependencyProperty TemplateProperty
            = DependencyProperty.RegisterAttached(
                "Template",
                typeof(ControlTemplate),
                typeof(Adorners),
                new PropertyMetadata(TemplateChanged)
            );

        public static ControlTemplate GetTemplate(UIElement target)
        {
            return (ControlTemplate)target.GetValue(TemplateProperty);
        }

        public static void SetTemplate(UIElement target, ControlTemplate value)
        {
            target.SetValue(TemplateProperty, value);
        }

        static void TemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateAdroner((UIElement)d, GetIsVisible((UIElement)d), (ControlTemplate)e.NewValue, GetAdorderDataContext((UIElement)d));
        }

        /// <summary>
        /// This bool is registered without an explicit default, so it is false and the overlay
        /// stays hidden until IsVisible is set to true, even when a Template is present.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty
            = DependencyProperty.RegisterAttached(
                "IsVisible",
                typeof(bool),
                typeof(Adorners),
                new PropertyMetadata(IsVisibleChanged)
            );

        public static bool GetIsVisible(UIElement target)
        {
            return (bool)target.GetValue(IsVisibleProperty);
        }

        public static void SetIsVisible(UIElement target, bool value)
        {
            target.SetValue(IsVisibleProperty, value);
        }

        static void IsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateAdroner((UIElement)d, (bool)e.NewValue, GetTemplate((UIElement)d), GetAdorderDataContext((UIElement)d));
        }

        public static readonly DependencyProperty AdorderDataContextProperty
            = DependencyProperty.RegisterAttached(
                "AdorderDataContext",
                typeof(object),
                typeof(Adorners),
                new PropertyMetadata(AdorderDataContextChanged)
            );

        public static object GetAdorderDataContext(UIElement target)
        {
            return target.GetValue(AdorderDataContextProperty);
        }

        public static void SetAdorderDataContext(UIElement target, object value)
        {
            target.SetValue(AdorderDataContextProperty, value);
        }

        static void AdorderDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateAdroner((UIElement)d, GetIsVisible((UIElement)d), GetTemplate((UIElement)d), e.NewValue);
        }


        /// <summary>
        /// Has no change callback; it only records the ControlAdorner that UpdateAdroner created
        /// for this element, so later calls reuse or remove that same instance.
        /// </summary>
        public static readonly DependencyProperty InternalAdornerProperty
            = DependencyProperty.RegisterAttached(
                "InternalAdorner",
                typeof(ControlAdorner),
                typeof(Adorners)
            );

        public static ControlAdorner GetInteranlAdorner(DependencyObject target)
        {
            return (ControlAdorner)target.GetValue(InternalAdornerProperty);
        }

        public static void SetInternalAdorner(DependencyObject target, ControlAdorner value)
        {
            target.SetValue(InternalAdornerProperty, value);
        }


        /// <summary>
        /// Chooses among three outcomes: create an adorner when none exists and a template is set
        /// with IsVisible true, refresh the existing one while both still hold, or tear it down
        /// once either stops holding.
        /// </summary>
        static void UpdateAdroner(UIElement adorned, bool isVisible, ControlTemplate controlTemplate, object adornerDataContext)
        {
            // Without an AdornerDecorator above the element there is no layer, so nothing is
            // created until one of the three properties changes again.
            var layer = AdornerLayer.GetAdornerLayer(adorned);
            if (layer == null)
            {
                return;
            }
            var wrapper = GetInteranlAdorner(adorned);
            if (wrapper == null)
            {
                if (controlTemplate != null && isVisible)
                {
                    // The hosted Control is not focusable, and storing the adorner on the element
                    // keeps a second one from being added.
                    wrapper = new ControlAdorner(adorned);
                    var control = new Control
                    {
                        Template = controlTemplate,
                        Focusable = false,
                        DataContext = adornerDataContext
                    };
                    wrapper.Child = control;
                    layer.Add(wrapper);
                    SetInternalAdorner(adorned, wrapper);
                }
            }
            else
            {
                if (controlTemplate != null && isVisible)
                {
                    var control = wrapper.Child;
                    control.DataContext = adornerDataContext;
                    control.Template = controlTemplate;
                }
                else
                {
                    // Detaches the Control before removing the adorner, and clears InternalAdorner
                    // so the next visible update builds a new adorner.
                    wrapper.Child = null;
                    layer.Remove(wrapper);
                    SetInternalAdorner(adorned, null);
                }
            }

        }
    }

    public class ControlAdorner : Adorner
    {
        private Control _child;

        public AdornedPlaceholder Placeholder { get; set; }

        public ControlAdorner(UIElement adornedElement)
            : base(adornedElement)
        { }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new System.ArgumentOutOfRangeException();
            }

            return _child;
        }

        public Control Child
        {
            get { return _child; }
            // Removes the old child from the visual tree before adding the new one; assigning null
            // only detaches.
            set
            {
                if (_child != null)
                {
                    RemoveVisualChild(_child);
                }
                _child = value;
                if (_child != null)
                {
                    AddVisualChild(_child);
                }
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(new Point(0, 0), finalSize));
            // Runs after the child is arranged, so the placeholder's position inside the template
            // is current.
            UpdateLocation();

            return new Size(_child.ActualWidth, _child.ActualHeight);
        }

        /// <summary>
        /// Example: with the placeholder 10 right and 20 below the adorner's origin, the transform
        /// to it is a translation of (-10, -20), and using that as RenderTransform moves the
        /// template so the placeholder lands on the adorned element's top-left corner.
        /// </summary>
        void UpdateLocation()
        {
            if (Placeholder == null)
            {
                return;
            }

            var transform = (Transform)TransformToDescendant(Placeholder);

            // A placeholder already at the origin needs no offset, so RenderTransform is left as
            // it is.
            if (transform.Value.IsIdentity)
            {
                return;
            }

            // The offset does not include this adorner's own RenderTransform, so it replaces the
            // transform rather than being combined with it.
            var current = RenderTransform;
            // Skips assigning an equal transform, so repeated arrange passes don't replace it with
            // an identical one.
            if (current != null && current.Value == transform.Value)
            {
                return;
            }
            RenderTransform = transform;
        }
    }
}
