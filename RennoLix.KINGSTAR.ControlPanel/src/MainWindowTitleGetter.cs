/*
 * Builds the main window title from the localized, versioned product name and adds the instance
 * number for any instance other than 0.
 */
namespace RennoLix.KINGSTAR.ControlPanel
{
    using static RennoLix.KINGSTAR.VersionInternal.ProductVersion;

    using static KsLanguage.LAN;

    public static class MainWindowTitleGetter
    {
        public static string GetTitle()
        {
            var app_title = string.Format(
                KINGSTAR_CONTROL_PANEL_WITH_VERSION,
                MAJOR_MINOR);

            // With instance 3 the result is "3 {title} ({MASTER_INSTANCE} 3)"; instance 0 gets the
            // bare title.
            if (AppConfig.KingStarInstance != 0)
            {
                return string.Format("{0} {1} ({2} {3})",
                    AppConfig.KingStarInstance,
                    app_title,
                    MASTER_INSTANCE,
                    AppConfig.KingStarInstance);
            }

            return app_title;
        }
    }
}
