/*
 * Reads a named appSettings entry and parses it as int, bool, double or ushort. It returns the
 * parsed value or, when parsing fails, logs an error and returns the caller's fallback.
 */
using System;
using System.Configuration;
using log4net;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class AppConfigUtils
    {
        static readonly ILog _logger = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static int GetInt(string keyName, int fallbackValue)
        {
            return GetValue(keyName, fallbackValue, text => (int.TryParse(text, out int res), res));
        }

        public static bool GetBool(string keyName, bool fallbackValue)
        {
            return GetValue(keyName, fallbackValue, text => (bool.TryParse(text, out bool res), res));
        }

        public static double GetDouble(string keyName, double fallbackValue)
        {
            return GetValue(keyName, fallbackValue, text => (double.TryParse(text, out double res), res));
        }

        public static ushort GetUshort(string keyName, ushort fallbackValue)
        {
            return GetValue(keyName, fallbackValue, text => (ushort.TryParse(text, out ushort res), res));
        }

        /// <summary>
        /// A missing key yields null text, which each TryParse used here rejects, so it also gives
        /// the fallback and an error log; GetInt("Retries", 3) with value "three" returns 3.
        /// </summary>
        private static T GetValue<T>(string keyName, T fallbackValue, Func<string, (bool, T)> parser) where T : struct
        {
            var (success, value) = parser(ConfigurationManager.AppSettings[keyName]);
            if (!success)
            {
                _logger.Error($"Failed to parse app setting {keyName}. Default value {fallbackValue} is applied.");
            }
            return success ? value : fallbackValue;
        }
    }
}
