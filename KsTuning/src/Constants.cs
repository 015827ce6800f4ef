/*
 * Central store of numeric limits, default ratios, millisecond timings and installation paths for
 * the tuning tool. Every path and help link is built from the KINGSTARDir environment variable,
 * read once when the static fields are first initialized, so changing the variable later has no
 * effect on a running process.
 */
using System;
using RennoLix.KINGSTAR.API;
using System.IO;

namespace KsTuning
{
    public class Constants
    {
        #region default virtual motor setting

        /// <summary>
        /// Bounds for an axis resolution; DEFAULT_OFFLINE_AXIS_RESOLUTION of 131072 lies between
        /// them.
        /// </summary>
        public const uint RESOLUTION_MIN = 1;
        public const uint RESOLUTION_MAX = 5000000;

        public const uint MIN_AXIS = 0;
        public const uint MAX_AXIS = 64;

        public const uint MIN_IO = 0;
        public const uint MAX_IO = 64;

        #endregion default virtual motor setting

        #region MC_MoveVelocity setting

        public const int DEFAULT_ACC_TO_VEL_RATIO = 10;
        public const int DEFAULT_DEC_TO_VEL_RATIO = 10;
        public const int DEFAULT_JERK_TO_VEL_RATIO = 1000;

        public const int SUGGESTED_MAX_REVOLUTION = 10;

        #endregion MC_MoveVelocity  setting

        #region LogAndRun button

        public const int LOG_TO_RUN_DELAY = 20;         // 20 ms
        public const int LOG_TO_RUN_DELAY_FOR_STEP = 200;       // 200 ms

        public const int MAX_LOG_TIME = 10000; // 10 s
        public const int MAX_STOP_TIME = 1000; // 1 s

        #endregion LogAndRun button

        public const int REPEAT_INTERVAL = 500;

        public const int CONST_SPEED_DWELL_TIME = 500;

        #region step response

        public const int STEP_TIME = 1000;      // 1000 ms

        #endregion step response

        public const int WAIT_MOVE_DOEN_LOOP_TIME = 50;      // 50 ms

        public const double ESTIMATED_CURVE_TIME_RATIO = 1.2;

        public const int TEST_TIME_FOR_1000_MICROSECOND_CYCLETIME = 480;
                
        public const int MAX_RECENT_FILE_CNT = 10;

        /// <summary>
        /// Includes the leading dot, the same form Path.GetExtension returns, so it can be compared
        /// with that result or appended to a file name unchanged.
        /// </summary>
        public const string TUNING_FILE_EXTENSION = ".kst";

        public const int DEFAULT_OFFLINE_AXIS_RESOLUTION = 131072;

        #region help

        /// <summary>
        /// Falls back to a placeholder folder name when the variable is unset or empty, so the
        /// derived paths stay non-null but point under a relative folder of that name. It must stay
        /// declared above the path fields: static initializers run in text order, and Path.Combine
        /// throws on a null argument.
        /// </summary>
        public static readonly string KINGSTARDir = String.IsNullOrEmpty(Environment.GetEnvironmentVariable("KINGSTARDir")) ?
                                                    "KINGSTAR_MOTION_NOT_INSTALLED" :
                                                    Environment.GetEnvironmentVariable("KINGSTARDir");

        public static readonly string KSM64_PATH = Path.Combine(KINGSTARDir, "bin", "ksm64link.rtss");
        public static readonly string BASE_DEVICE_DAT_PATH = Path.Combine(KINGSTARDir, "bin", "BaseDevices.dat");
        public static readonly string LARGE_DEVICE_DAT_PATH = Path.Combine(KINGSTARDir, "bin", "LargeDevices.dat");

        public static readonly string MOTION_RUNTIME_HELP_HOME_PAGE = string.Format("file:///{0}help/Offline%20Help/KSM.htm", KINGSTARDir.Replace(" ", "%20"));
        public static readonly string TUNING_CONSOLE_HOME_PAGE = string.Format("file:///{0}help/Offline%20Help/KSM.htm#Tools/KINGSTAR%20Configuration%20Tool/Intro_Configuration_Tool.htm", KINGSTARDir.Replace(" ", "%20"));
        public static readonly string TUNING_CONSOLE_UI_PAGE = string.Format("file:///{0}help/Offline%20Help/KSM.htm#Tools/KINGSTAR%20Configuration%20Tool/User%20Interface/Configuration_Tool_UI.htm", KINGSTARDir.Replace(" ", "%20"));
        public static readonly string WORK_WITH_TUNING_CONSOLE_PAGE = string.Format("file:///{0}help/Offline%20Help/KSM.htm#Tools/KINGSTAR%20Configuration%20Tool/Work%20with%20Configuration%20Tool/Work_with_Configuration_Tool.htm", KINGSTARDir.Replace(" ", "%20"));
        public static readonly string CONCEPT_HOMING_PAGE = string.Format("file:///{0}help/Offline%20Help/KSM.htm#Concept/Homing.htm", KINGSTARDir.Replace(" ", "%20"));
        #endregion help           

    }
}
