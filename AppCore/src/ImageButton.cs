using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Button drawn from its own default template, which is expected to show InnerImage.
    /// </summary>
    public class ImageButton : Button
    {
        #region Dependency Properties
        /// <summary>
        /// Gets/sets Image to be placed inside button. Size of image is final size of button.
        /// </summary>
        public static readonly DependencyProperty InnerImageProperty = DependencyProperty.Register("InnerImage", typeof(ImageSource), typeof(ImageButton),
            new FrameworkPropertyMetadata((ImageSource)null, FrameworkPropertyMetadataOptions.None));
        #endregion

        /// <summary>
        /// Without this override the control would keep the plain button template and ignore
        /// InnerImage.
        /// </summary>
        static ImageButton()
        {
            //register default Template

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton),
                new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        #region Properties
        /// <summary>
        /// Gets/sets Image to be placed inside button. Size of image is final size of button.
        /// </summary>
        public ImageSource InnerImage
        {
            get { return (ImageSource)GetValue(InnerImageProperty); }
            set { SetValue(InnerImageProperty, value); }
        }
        #endregion
    }
}
