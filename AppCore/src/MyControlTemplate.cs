/*
 * Two lookless controls: an image button and an image toggle. Each one only declares dependency
 * properties and points its default style key at its own type, so all of its appearance comes from
 * a style keyed elsewhere. Neither class adds any behavior. Clicks, commands and checked state
 * come from Button and ToggleButton, and a template can read the extra properties through template
 * bindings.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// An image button whose look comes from a default style keyed by this type (Themes/Generic.xaml).
    /// The properties below are values for that style's template to use.
    /// </summary>
    public class BorderlessImageButton : Button
    {
        /// <summary>
        /// Defaults to false, so the text stays hidden unless a style or the user turns it on.
        /// </summary>
        public static readonly DependencyProperty IsButtonTextVisibleProperty =
            DependencyProperty.Register("IsButtonTextVisible", typeof(bool), typeof(BorderlessImageButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The metadata options here and below are None, so a change does not by itself invalidate
        /// this control's measure, arrange or render. Any visible effect comes through the
        /// template's bindings.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(BorderlessImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The default is null, so nothing is shown until an image is set.
        /// </summary>
        public static readonly DependencyProperty InnerImageProperty = DependencyProperty.Register(
            "InnerImage", typeof(ImageSource), typeof(BorderlessImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Also null by default. What happens when the button is disabled and this image is unset
        /// depends on the template.
        /// </summary>
        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.Register(
            "DisabledImage", typeof(ImageSource), typeof(BorderlessImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The default of 1.0 is full opacity. This property uses plain PropertyMetadata, which is
        /// equivalent here because no framework options are needed.
        /// </summary>
        public static readonly DependencyProperty DisabledOpacityProperty = DependencyProperty.Register(
            "DisabledOpacity", typeof(double), typeof(BorderlessImageButton), new PropertyMetadata(1.0));

        /// <summary>
        /// The default is Brushes.Transparent, a shared frozen brush, so hovering changes nothing
        /// visible until a brush is set.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundProperty = DependencyProperty.Register(
            "MouseOverBackground", typeof(SolidColorBrush), typeof(BorderlessImageButton), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Also transparent by default, like the hover brush.
        /// </summary>
        public static readonly DependencyProperty PressedBackgroundProperty = DependencyProperty.Register(
            "PressedBackground", typeof(SolidColorBrush), typeof(BorderlessImageButton), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The default is 0.0, so the image and the text touch unless the template or the user adds
        /// spacing.
        /// </summary>
        public static readonly DependencyProperty WidthBetweenImageAndTextProperty =
            DependencyProperty.Register("WidthBetweenImageAndText", typeof(double), typeof(BorderlessImageButton), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Without this override WPF would apply the standard Button style instead of the style
        /// keyed by this type.
        /// </summary>
        static BorderlessImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BorderlessImageButton),
                new FrameworkPropertyMetadata(typeof(BorderlessImageButton)));
        }

        public bool IsButtonTextVisible
        {
            get { return (bool)GetValue(IsButtonTextVisibleProperty); }
            set { SetValue(IsButtonTextVisibleProperty, value); }
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public ImageSource InnerImage
        {
            get => (ImageSource)GetValue(InnerImageProperty);
            set => SetValue(InnerImageProperty, value);
        }

        public ImageSource DisabledImage
        {
            get => (ImageSource)GetValue(DisabledImageProperty);
            set => SetValue(DisabledImageProperty, value);
        }

        public double DisabledOpacity
        {
            get => (double)GetValue(DisabledOpacityProperty);
            set => SetValue(DisabledOpacityProperty, value);
        }

        public SolidColorBrush MouseOverBackground
        {
            get => (SolidColorBrush)GetValue(MouseOverBackgroundProperty);
            set => SetValue(MouseOverBackgroundProperty, value);
        }

        public SolidColorBrush PressedBackground
        {
            get => (SolidColorBrush)GetValue(PressedBackgroundProperty);
            set => SetValue(PressedBackgroundProperty, value);
        }

        public double WidthBetweenImageAndText
        {
            get => (double)GetValue(WidthBetweenImageAndTextProperty);
            set => SetValue(WidthBetweenImageAndTextProperty, value);
        }
    }

    /// <summary>
    /// A ToggleButton counterpart with only an image property. Its checked state and events come
    /// entirely from ToggleButton.
    /// </summary>
    public class BorderlessImageToggle : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty InnerImageProperty = DependencyProperty.Register(
            "InnerImage", typeof(ImageSource), typeof(BorderlessImageToggle), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The same default-style-key override as the button, so the toggle gets the style keyed by
        /// its own type.
        /// </summary>
        static BorderlessImageToggle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BorderlessImageToggle),
                new FrameworkPropertyMetadata(typeof(BorderlessImageToggle)));
        }

        public ImageSource InnerImage
        {
            get => (ImageSource)GetValue(InnerImageProperty);
            set => SetValue(InnerImageProperty, value);
        }
    }
}
