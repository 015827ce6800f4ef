/*
 * A resource dictionary that loads one of two sources depending on a theme flag. Setting any of
 * the three properties calls updateSource, so XAML can set them in any order, and once the needed
 * URI is present the dictionary ends up on the right source.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System;
    using System.Windows;

    public class SkinAdditionalResource : ResourceDictionary
    {
        private Uri _darkSource;
        private Uri _lightSource;
        
        /// <summary>
        /// Changing this after DarkSource or LightSource updates the source.
        /// </summary>
        public bool IsDarkTheme
        {
            get => _isDarkTheme;
            set
            {
                _isDarkTheme = value;
                updateSource();
            }
        }

        private bool _isDarkTheme;

        public Uri DarkSource
        {
            get => _darkSource;
            set
            {
                _darkSource = value;
                updateSource();
            }
        }

        public Uri LightSource
        {
            get => _lightSource;
            set
            {
                _lightSource = value;
                updateSource();
            }
        }

        private void updateSource()
        {
            var source = IsDarkTheme ? DarkSource : LightSource;
            // A null choice is skipped. For example, setting only DarkSource while the flag is
            // false loads nothing until LightSource arrives. The equality check keeps an unchanged
            // source from being set, and so reloaded, again.
            if (source != null && Source != source)
            {
                Source = source;
            }
        }
    }
}
