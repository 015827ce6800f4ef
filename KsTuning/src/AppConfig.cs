/*
 * Exposes settings from the application configuration's appSettings section as static properties.
 * The two debug switches take effect only while a debugger is attached, and IsAxelOffline is
 * derived from the subsystem type.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Windows;

namespace KsTuning
{
    public static class AppConfig
    {
        public static ClassSubsystemType ClassSubsystemType
        {
            get
            {
                var str = ConfigurationManager.AppSettings["ClassSubsystemType"];
                // A missing key falls back to the offline subsystem type; any other value must
                // match an enum member name exactly or Enum.Parse throws.
                return str == null ? ClassSubsystemType.type_AxelOffline : (ClassSubsystemType)Enum.Parse(typeof(ClassSubsystemType), str.ToString());
            }
        }

        public static bool AllowMultipleInstance
        {
            get
            {
                // Outside a debugger this is always false, whatever the configuration says; the
                // same gate applies to SkipInitKS.
                if (!Debugger.IsAttached)
                    return false;

                var str = ConfigurationManager.AppSettings["AllowMultipleInstance"];
                return str != null && !string.IsNullOrEmpty(str) && bool.Parse(str);
            }
        }

        public static bool SkipInitKS
        {
            get
            {
                if (!Debugger.IsAttached)
                    return false;

                var str = ConfigurationManager.AppSettings["SkipInitKS"];
                return str != null && !string.IsNullOrEmpty(str) && bool.Parse(str);
            }
        }

        public static int IoSdoUpdateIntervalInMillisecond
        {
            // There is no default here: a missing key or a non-integer value throws from
            // int.Parse.
            get { return int.Parse(ConfigurationManager.AppSettings["IoSdoUpdateIntervalInMillisecond"]); }
        }

        public static bool IsAxelOffline
        {
            get
            {
                return ClassSubsystemType == ClassSubsystemType.type_AxelOffline;
            }
        }

        public static CultureInfo SystemFormat { get; set; }
    }
}
