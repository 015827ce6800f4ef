/*
 * A Button subclass that adds four dependency properties: two images and two background brushes
 * that styles, templates and bindings can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace KsTuning
{
    public class BorderlessImageButton : Button
    {
        /// <summary>
        /// Overriding the default style key makes WPF look up a theme style keyed by this type
        /// rather than using Button's default style.
        /// </summary>
        static BorderlessImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(BorderlessImageButton), new FrameworkPropertyMetadata(typeof(BorderlessImageButton)));
        }

        /// <summary>
        /// Defaults to null and uses no metadata flags, so a change does not by itself request a
        /// new measure, arrange or render pass.
        /// </summary>
        public static readonly DependencyProperty InnerImageProperty =
            DependencyProperty.Register(nameof(InnerImage), typeof(ImageSource), typeof(BorderlessImageButton),
                       new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ImageSource InnerImage
        {
            get { return (ImageSource)GetValue(InnerImageProperty); }
            set { SetValue(InnerImageProperty, value); }
        }

        /// <summary>
        /// Also null by default; nothing in this registration links the value to IsEnabled.
        /// </summary>
        public static readonly DependencyProperty DisabledImageProperty =
            DependencyProperty.Register(nameof(DisabledImage), typeof(ImageSource), typeof(BorderlessImageButton),
                       new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ImageSource DisabledImage
        {
            get { return (ImageSource)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        /// <summary>
        /// Defaults to Brushes.Transparent, a shared frozen brush, so every instance can safely
        /// start with the same default object.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundProperty =
            DependencyProperty.Register(nameof(MouseOverBackground), typeof(SolidColorBrush), typeof(BorderlessImageButton),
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
        /// Registered like MouseOverBackground and also transparent by default; because the
        /// property is typed SolidColorBrush, gradient or image brushes cannot be assigned.
        /// </summary>
        public static readonly DependencyProperty PressedBackgroundProperty =
            DependencyProperty.Register(nameof(PressedBackground), typeof(SolidColorBrush), typeof(BorderlessImageButton),
                       new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.None));

        public SolidColorBrush PressedBackground
        {
            get
            {
                return (SolidColorBrush)GetValue(PressedBackgroundProperty);
            }
            set
            {
                SetValue(PressedBackgroundProperty, value);
            }
        }
    }
}
