/*
 * A ToggleButton subclass that only declares four styling values, two images and two background
 * brushes, for its template to bind to; the class itself never reads them. Its static constructor
 * registers all four dependency properties and then points DefaultStyleKey at this type, so WPF
 * looks up a theme style keyed by BorderlessImageToggle2 instead of using the base ToggleButton
 * style.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RennoLix.KINGSTAR.AppCore
{
    public class BorderlessImageToggle2 : ToggleButton
    {
        public static readonly DependencyProperty InnerImageProperty;

        public static readonly DependencyProperty DisabledImageProperty;

        public static readonly DependencyProperty MouseOverBackgroundProperty;

        public static readonly DependencyProperty ToggledBackgroundProperty;

        /// <summary>
        /// Runs once before the first instance is created or any static member is used, so the four
        /// fields are already set when a wrapper property calls GetValue or SetValue.
        /// </summary>
        static BorderlessImageToggle2()
        {
            // Both image properties default to null.
            InnerImageProperty = DependencyProperty.Register("InnerImage", typeof(ImageSource), typeof(BorderlessImageToggle2), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
            DisabledImageProperty = DependencyProperty.Register("DisabledImage", typeof(ImageSource), typeof(BorderlessImageToggle2), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
            // Both brush properties default to Brushes.Transparent and are typed SolidColorBrush,
            // so a gradient or image brush is rejected when assigned.
            MouseOverBackgroundProperty = DependencyProperty.Register("MouseOverBackground", typeof(SolidColorBrush), typeof(BorderlessImageToggle2), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.None));
            ToggledBackgroundProperty = DependencyProperty.Register("ToggledBackground", typeof(SolidColorBrush), typeof(BorderlessImageToggle2), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.None));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BorderlessImageToggle2), new FrameworkPropertyMetadata(typeof(BorderlessImageToggle2)));
        }

        public ImageSource InnerImage
        {
            get { return (ImageSource)this.GetValue(InnerImageProperty); }
            set { this.SetValue(InnerImageProperty, value); }
        }

        public ImageSource DisabledImage
        {
            get { return (ImageSource)this.GetValue(DisabledImageProperty); }
            set { this.SetValue(DisabledImageProperty, value); }
        }

        public SolidColorBrush MouseOverBackground
        {
            get { return (SolidColorBrush)this.GetValue(MouseOverBackgroundProperty); }
            set { this.SetValue(MouseOverBackgroundProperty, value); }
        }

        public SolidColorBrush ToggledBackground
        {
            get { return (SolidColorBrush)this.GetValue(ToggledBackgroundProperty); }
            set { this.SetValue(ToggledBackgroundProperty, value); }
        }
    }
}
