/*
 * Theme support. SkinCommonResource switches between two fixed skin dictionaries packed in the
 * AppCore assembly, depending on its IsDarkTheme flag. SkinConfig holds settings for the whole
 * process, including the background color used by the light theme.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class SkinCommonResource : ResourceDictionary
    {
        /// <summary>
        /// Pack URIs that point at dictionaries compiled into the AppCore assembly. They are never
        /// null, so the null check in updateSource always passes here.
        /// </summary>
        private readonly Uri DarkSource = new Uri("pack://application:,,,/AppCore;component/ResourceDictionary/DarkSkin.xaml", UriKind.Absolute);
        private readonly Uri LightSource = new Uri("pack://application:,,,/AppCore;component/ResourceDictionary/LightSkin.xaml", UriKind.Absolute);

        /// <summary>
        /// The constructor runs before property setters, so IsDarkTheme is still false here and the
        /// light skin loads first; setting IsDarkTheme afterward switches the source.
        /// </summary>
        public SkinCommonResource()
        {
            updateSource();
        }

        /// <summary>
        /// Changing this after construction updates the source.
        /// </summary>
        public bool IsDarkTheme
        {
            get => isDarkTheme;
            set
            {
                isDarkTheme = value;
                updateSource();
            }
        }

        private bool isDarkTheme;

        private void updateSource()
        {
            var source = IsDarkTheme ? DarkSource : LightSource;
            // Comparing with the current Source stops the same dictionary from being reloaded when
            // IsDarkTheme is set to its current value.
            if (source != null && Source != source)
            {
                Source = source;
            }
        }
    }

    public static class SkinConfig
    {
        /// <summary>
        /// UseDimedLightBackground is computed once, when SkinConfig initializes. Assigning this
        /// field later does not change it.
        /// </summary>
        public static bool ForceDisableDimedLightBackground = false;

        /// <summary>
        /// This is true only when the user-level variable KsDimedLight equals "true" in any letter
        /// case. A missing variable gives null, and the comparison is then false.
        /// </summary>
        public static readonly bool UseDimedLightBackground =
            Environment.GetEnvironmentVariable("KsDimedLight", EnvironmentVariableTarget.User)?.ToUpper() == "TRUE" &&
            !ForceDisableDimedLightBackground;

        /// <summary>
        /// A plain static flag. Nothing shown here ties it to the IsDarkTheme properties of the
        /// dictionaries.
        /// </summary>
        public static bool IsDarkTheme { get; set; }

        /// <summary>
        /// The dimmed background is 0xC4 on each channel (196 out of 255). Otherwise the background
        /// is white.
        /// </summary>
        public static Color LightThemeBackgroundColor
            => UseDimedLightBackground
                ? Color.FromRgb(0xc4, 0xc4, 0xc4)
                : Colors.White;
    }
}
