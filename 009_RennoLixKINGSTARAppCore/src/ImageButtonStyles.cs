using System;
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// The image buttons' looks: the styles of ResourceDictionary/ImageButtonStyles.xaml, each keyed by its
    /// control's type, which each type's static constructor makes the default value of its Style.
    /// </summary>
    internal static class ImageButtonStyles
    {
        private static ResourceDictionary _styles;

        public static void SetDefaultStyle(Type controlType)
        {
            // Loading the dictionary runs the static constructors of the other types it names, which come back
            // here before it is stored: each of those loads its own copy.
            if (_styles == null)
            {
                _styles = (ResourceDictionary)Application.LoadComponent(new Uri("/AppCore;component/ResourceDictionary/ImageButtonStyles.xaml", UriKind.Relative));
            }

            FrameworkElement.StyleProperty.OverrideMetadata(controlType, new FrameworkPropertyMetadata(_styles[controlType]));
        }
    }
}
