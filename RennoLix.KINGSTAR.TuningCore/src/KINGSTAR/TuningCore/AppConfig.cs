/*
 * Exposes the application's appSettings entries, read through ConfigurationManager, as typed
 * static properties. Most getters read and parse the key on every access, so a value can change
 * while the program runs. Some fall back to a default when the key is missing or empty; others
 * call int.Parse or bool.Parse directly and throw when the key is absent or malformed. A few
 * values are fixed under unit testing, and the static constructor turns the two decimal-place
 * counts into numeric format strings once.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Configuration;
using System.Globalization;

namespace RennoLix.KINGSTAR.TuningCore
{
    /* 
     * This class loads "App.config" and provides access to its contents.
     */

    public static class AppConfig
    {
        /// <summary>
        /// Runs once, on first use of the class, so both format strings keep the counts read at
        /// that moment even if the config changes later. For example, a count of 5 yields "F5",
        /// which formats 1.5 as "1.50000".
        /// </summary>
        static AppConfig()
        {
            AxisStatusValueFormat = $"F{AxisStatusValueDecimalPlaceCount}";
            AxisStatusTopRightValuesFormat = $"F{AxisStatusTopRightValuesDecimalPlaceCount}";
        }

        /// <summary>
        /// The KINGSTAR runtime instance the program works with; the start sets it from its
        /// command line.
        /// </summary>
        public static int KingStarInstance { get; set; } = KsRuntimeConstants.KS_DEFAULT_INSTANCE;

        /// <summary>
        /// More than one instance may run only under a debugger and with the key set to true.
        /// </summary>
        public static bool AllowMultipleInstance =>
            System.Diagnostics.Debugger.IsAttached && AppConfigUtils.GetBool("AllowMultipleInstance", false);

        /// <summary>
        /// The flag is stored in KDebugger rather than here, so setting it changes the value
        /// KDebugger reports as well.
        /// </summary>
        public static bool IsUnitTesting
        {
            get => KDebugger.IsUnitTesting;
            set => KDebugger.IsUnitTesting = value;
        }

        public static int MaxIZDBCacheCount
        {
            get
            {
                // Under unit testing the limit is 1 and the config is not read; otherwise the key
                // must hold an integer, or int.Parse throws.
                if (!IsUnitTesting)
                    return int.Parse(ConfigurationManager.AppSettings["MaxIZDBCacheCount"]);
                return 1;
            }
        }

        public static int MaxUserDBCacheCount
        {
            get
            {
                if (!IsUnitTesting)
                    return int.Parse(ConfigurationManager.AppSettings["MaxUserDBCacheCount"]);
                return 1;
            }
        }

        public static bool SkipUpdateScopeWhenTuning
        {
            get
            {
                var skipUpdateScope = ConfigurationManager.AppSettings["SkipUpdateScopeWhenTuning"];
                // A missing or empty key gives false; any other text must be "true" or "false" in
                // any case, or bool.Parse throws a FormatException.
                return !string.IsNullOrEmpty(skipUpdateScope) && bool.Parse(skipUpdateScope);
            }
        }

        public static int OpcuaOperationTimeoutInMs
        {
            get
            {
                // The environment variable takes precedence, then the config key, then 3000 ms.
                var envTimeout = OpcUaUtils.GetOpcuaOperationTimeoutFromEnvironmentVariable();
                if (envTimeout != null)
                    return (int)envTimeout;

                var setting = ConfigurationManager.AppSettings["OpcuaOperationTimeoutInMs"];
                if (!String.IsNullOrEmpty(setting))
                    return Int32.Parse(setting);
                return 3000;
            }
        }

        public static int SubsystemUpdateInterval
        {
            get
            {
                var subsystemUpdateInterval = ConfigurationManager.AppSettings["SubsystemUpdateInterval"];
                if (!string.IsNullOrEmpty(subsystemUpdateInterval))
                    return int.Parse(subsystemUpdateInterval);
                // Used when the key is missing or empty.
                return 50;
            }
        }

        public static ClassSubsystemType ClassSubsystemType
        {
            get
            {
                var number = ConfigurationManager.AppSettings["ClassSubsystemType"];
                // Only a missing key falls back to offline. An empty value reaches Enum.Parse,
                // which throws, and Enum.Parse also accepts a numeric string as well as a member
                // name.
                if (number is null)
                    return ClassSubsystemType.type_AxelOffline;
                return (ClassSubsystemType)Enum.Parse(typeof(ClassSubsystemType), number.ToString());
            }
        }

        /// <summary>
        /// Null means no runtime override, so the getter reads the config.
        /// </summary>
        private static bool? _darkTheme;

        public static bool DarkTheme
        {
            // Once a value has been assigned, the config key is no longer read.
            get => _darkTheme ?? bool.Parse(ConfigurationManager.AppSettings["DarkTheme"]);
            set => _darkTheme = value;
        }

        /// <summary>
        /// These intervals and timeouts have no default: a missing key makes int.Parse throw.
        /// </summary>
        public static int AsyncUiValuesUpdateIntervalInMillisecond => int.Parse(ConfigurationManager.AppSettings["AsyncUiValuesUpdateIntervalInMillisecond"]);

        public static int SyncUiValuesUpdateIntervalInMillisecond => int.Parse(ConfigurationManager.AppSettings["SyncUiValuesUpdateIntervalInMillisecond"]);

        public static int GetSdoItemTimeoutInMillisecond => int.Parse(ConfigurationManager.AppSettings["GetSdoItemTimeoutInMillisecond"]);

        public static int PowerAxisTimeoutInMillisecond => int.Parse(ConfigurationManager.AppSettings["PowerAxisTimeoutInMillisecond"]);

        public static int SwitchControlModeTimeoutInMillisecond => int.Parse(ConfigurationManager.AppSettings["SwitchControlModeTimeoutInMillisecond"]);

        public static int AutoTuningExecutionCountLimit
        {
            get
            {
                // Under unit testing the limit is 3, and the config is not read.
                if (IsUnitTesting)
                    return 3;
                return int.Parse(ConfigurationManager.AppSettings["AutoTuningExecutionCountLimit"]);
            }
        }

        /// <summary>
        /// Evaluated through ClassSubsystemType on every access, so a missing key counts as
        /// offline.
        /// </summary>
        public static bool IsAxelOffline => ClassSubsystemType == ClassSubsystemType.type_AxelOffline;

        /// <summary>
        /// Nothing here assigns a value, so this stays null until some caller sets it.
        /// </summary>
        public static CultureInfo SystemFormat { get; set; }

        #region Charts

        public static bool CamChartAntiAliasing
        {
            get
            {
                var value = ConfigurationManager.AppSettings["CamChartAntiAliasing"];
                // A missing or empty value turns anti-aliasing off.
                return !string.IsNullOrEmpty(value) && bool.Parse(value);
            }
        }

        public static int CamPositionDecimalPlaceCount
        {
            get
            {
                var value = ConfigurationManager.AppSettings["CamPositionDecimalPlaceCount"];
                if (!string.IsNullOrEmpty(value))
                    return int.Parse(value);
                return 5;
            }
        }

        #endregion Charts

        #region Axis Status

        /// <summary>
        /// Read by the static constructor to build AxisStatusValueFormat; the default is 5.
        /// </summary>
        public static int AxisStatusValueDecimalPlaceCount
        {
            get
            {
                var count = ConfigurationManager.AppSettings["AxisStatusValueDecimalPlaceCount"];
                if (!string.IsNullOrEmpty(count))
                    return int.Parse(count);

                return 5;
            }
        }

        public static string AxisStatusValueFormat { get; private set; }

        public static int AxisStatusTopRightValuesDecimalPlaceCount
        {
            get
            {
                var count = ConfigurationManager.AppSettings["AxisStatusTopRightValuesDecimalPlaceCount"];
                if (!string.IsNullOrEmpty(count))
                    return int.Parse(count);

                // The default when the key is missing or empty; it gives the format "F3".
                return 3;
            }
        }
        public static string AxisStatusTopRightValuesFormat { get; private set; }

        #endregion Axis Status
    }
}
