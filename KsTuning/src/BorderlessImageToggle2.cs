/*
 * A ToggleButton subclass that adds four dependency properties: two images, a mouse-over brush and
 * a toggled-state brush that styles, templates and bindings can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace KsTuning
{
    public class BorderlessImageToggle2 : ToggleButton
    {
        /// <summary>
        /// With this override WPF looks up a style keyed by BorderlessImageToggle2 instead of
        /// inheriting ToggleButton's default style.
        /// </summary>
        static BorderlessImageToggle2()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(BorderlessImageToggle2), new FrameworkPropertyMetadata(typeof(BorderlessImageToggle2)));
        }

        /// <summary>
        /// Null by default, and the None option means a change triggers no automatic layout or
        /// render invalidation.
        /// </summary>
        public static readonly DependencyProperty InnerImageProperty =
            DependencyProperty.Register(nameof(InnerImage), typeof(ImageSource), typeof(BorderlessImageToggle2),
                       new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ImageSource InnerImage
        {
            get { return (ImageSource)GetValue(InnerImageProperty); }
            set { SetValue(InnerImageProperty, value); }
        }

        /// <summary>
        /// Separate image value that is also null by default; the registration does not connect it
        /// to IsEnabled.
        /// </summary>
        public static readonly DependencyProperty DisabledImageProperty =
            DependencyProperty.Register(nameof(DisabledImage), typeof(ImageSource), typeof(BorderlessImageToggle2),
                       new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ImageSource DisabledImage
        {
            get { return (ImageSource)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        /// <summary>
        /// Starts as the frozen Brushes.Transparent, so the default brush is shared by all
        /// instances.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundProperty =
            DependencyProperty.Register(nameof(MouseOverBackground), typeof(SolidColorBrush), typeof(BorderlessImageToggle2),
                       new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.None));

        public SolidColorBrush MouseOverBackground
        {
            get
            {
                return (SolidColorBrush)GetValue(MouseOverBackgroundProperty);
            }
            set
            {
                SetValue(MouseOverBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Transparent by default like the other brush; the registration does not tie it to
        /// IsChecked, so any such link must come from a style.
        /// </summary>
        public static readonly DependencyProperty ToggledBackgroundProperty =
          DependencyProperty.Register(nameof(ToggledBackground), typeof(SolidColorBrush), typeof(BorderlessImageToggle2),
                     new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.None));

        public SolidColorBrush ToggledBackground
        {
            get
            {
                return (SolidColorBrush)GetValue(ToggledBackgroundProperty);
            }
            set
            {
                SetValue(ToggledBackgroundProperty, value);
            }
        }
    }
}
