/*
 * Holds the console's tunable settings as statics, each fetched from AppConfigUtils by its setting
 * name together with a built-in value. Most are looked up once, when the class is first used, so
 * later changes to the source take effect only on restart. The read delay is looked up again on
 * every access.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class AppConfig
    {
        /// <summary>
        /// A plain static field, not readonly, so code can reassign it after the first lookup.
        /// </summary>
        public static int StandardReaderCycleTimeMillisecond
            = AppConfigUtils.GetInt("StandardReaderCycleTimeMillisecond", 100);

        /// <summary>
        /// Expression-bodied, so unlike its neighbours this value is fetched again each time it is
        /// read.
        /// </summary>
        public static int StandardMessageReadDelayMillisecond
            => AppConfigUtils.GetInt("StandardMessageReadDelayMillisecond", 5);

        /// <summary>
        /// Not taken from configuration: it starts at 0 and is assigned at run time.
        /// </summary>
        public static int KingStarInstance { get; set; } = 0;

        public static readonly int StandardSaverCycleTimeMillisecond
            = AppConfigUtils.GetInt("StandardSaverCycleTimeMillisecond", 100);

        public static readonly int CycleCountForStandardSaverToForceFlushMessagesToFile
            = AppConfigUtils.GetInt("CycleCountForStandardSaverToForceFlushMessagesToFile", 10);

        public static readonly int TraceSaverCycleTimeMillisecond
            = AppConfigUtils.GetInt("TraceSaverCycleTimeMillisecond", 50);

        public static readonly int TraceReaderCycleTimeMillisecond
            = AppConfigUtils.GetInt("TraceReaderCycleTimeMillisecond", 50);

        public static readonly int TraceBufferExpectedSize
            = AppConfigUtils.GetInt("TraceBufferExpectedSize", 20000);

        public static readonly int StandardLogUiBufferExpectedSize
            = AppConfigUtils.GetInt("StandardLogUiBufferExpectedSize", 10000);

        public static readonly bool ShowFormatId
            = AppConfigUtils.GetBool("ShowFormatId", false);

        public static readonly int MessageTypeCharSpace
            = AppConfigUtils.GetInt("MessageTypeCharSpace", 16);

        public static readonly int CategoryAndSourceCharSpace
            = AppConfigUtils.GetInt("CategoryAndSourceCharSpace", 15);

        /// <summary>
        /// Not readonly, so code can switch the theme after start-up.
        /// </summary>
        public static bool DarkTheme = AppConfigUtils.GetBool("DarkTheme", false);
    }
}
