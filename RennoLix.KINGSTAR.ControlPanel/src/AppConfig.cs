using System;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    /// <summary>
    /// The panel's settings: the KINGSTAR instance it controls (chosen at start-up) and the
    /// appSettings of App.config.
    /// </summary>
    public static class AppConfig
    {
        public static int KingStarInstance { get; set; } = KsRuntimeConstants.KS_DEFAULT_INSTANCE;

        public static bool DarkTheme => AppConfigUtils.GetBool("DarkTheme", false);

        /// <summary>
        /// How long after a real-time process starts, or ends, the KINGSTAR and PLC mutexes are
        /// polled for a change.
        /// </summary>
        public static readonly TimeSpan RtProcessStartedMutexDetectionTime =
            TimeSpan.FromMilliseconds(AppConfigUtils.GetInt("RtProcessStartedMutexDetectionTimeInMs", 10000));

        public static readonly TimeSpan RtProcessEndedMutexDetectionTime =
            TimeSpan.FromMilliseconds(AppConfigUtils.GetInt("RtProcessEndedMutexDetectionTimeInMs", 10000));
    }
}
