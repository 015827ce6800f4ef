/*
 * A Button that looks up its default style by its own type and adds a single InnerImage dependency
 * property, null by default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace KsTuning
{
    public class ImageButton : Button
    {
        /// <summary>
        /// Without this override the control would use Button's default style.
        /// </summary>
        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        // Using a DependencyProperty as the backing store for InnerImage.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty InnerImageProperty =
            DependencyProperty.Register(nameof(InnerImage), typeof(ImageSource), typeof(ImageButton),
                       new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// This is only a CLR wrapper; bindings and styles write to InnerImageProperty directly, so
        /// any logic added to this setter would be bypassed.
        /// </summary>
        public ImageSource InnerImage
        {
            get { return (ImageSource)GetValue(InnerImageProperty); }
            set { SetValue(InnerImageProperty, value); }
        }
    }
}
