// Stands in for the real-time subsystem's side: the installed product's configuration schema (RtfwAPI's
// default/minimum/maximum of each setting) and its licence store, which always answers "not licensed".
using System.Collections.Generic;

namespace RennoLix.RTX64.Config
{
    public class Product : RTX64Object
    {
        public enum ConfigParameter
        {
            NAL_AUTOSTART,
            NAL_IDEALPROCESSOR,
            NETWORK_VERBOSE,
            RD_ENABLE,
            RD_PORT,
            SS_PROCESSEXTMSPACEPOOLMINIMUMSIZE,
            SS_PROCESSMSPACESPOOLEXPANDSIZE,
            TCPIP_IDEALPROCESSOR,
            TCPIP_IPREASSEMBLYTIMEOUT,
            TCPIP_MAXARPENTRIES,
            TCPIP_MAXCONCURRENCY,
            TCPIP_MAXSOCKETS,
            TCPIP_MEMORY,
            TCPIP_STARTWITHNAL,
            TCPIP_TICKINTERVAL,
            TCPIP_TIMEREXECUTEPRIORITY,
            TCPIP_TIMERIDEALPROCESSOR,
            TCPIP_TIMERPRIORITY
        }

        /// <summary>A licence record of the licence store.</summary>
        public struct RT_LICENSE_INFO
        {
        }

        /// <summary>Registry key under HKLM of the product's settings, ending in a backslash.</summary>
        public static string ProductRegistryKeyPath => @"SOFTWARE\RennoLix\RTX64\";

        /// <summary>Default, minimum and maximum of each setting (sizes in KB, priorities 0-127).</summary>
        private static readonly Dictionary<ConfigParameter, object[]> Schema = new Dictionary<ConfigParameter, object[]>
        {
            { ConfigParameter.NAL_AUTOSTART, new object[] { false, false, true } },
            { ConfigParameter.NAL_IDEALPROCESSOR, new object[] { 0u, 0u, 63u } },
            { ConfigParameter.NETWORK_VERBOSE, new object[] { false, false, true } },
            { ConfigParameter.RD_ENABLE, new object[] { false, false, true } },
            { ConfigParameter.RD_PORT, new object[] { 8000u, 1u, 65535u } },
            { ConfigParameter.SS_PROCESSEXTMSPACEPOOLMINIMUMSIZE, new object[] { 1024u, 0u, 4194303u } },
            { ConfigParameter.SS_PROCESSMSPACESPOOLEXPANDSIZE, new object[] { 1024u, 64u, 4194303u } },
            { ConfigParameter.TCPIP_IDEALPROCESSOR, new object[] { 0u, 0u, 63u } },
            { ConfigParameter.TCPIP_IPREASSEMBLYTIMEOUT, new object[] { 60u, 1u, 255u } },
            { ConfigParameter.TCPIP_MAXARPENTRIES, new object[] { 64u, 1u, 1024u } },
            { ConfigParameter.TCPIP_MAXCONCURRENCY, new object[] { 16u, 1u, 1024u } },
            { ConfigParameter.TCPIP_MAXSOCKETS, new object[] { 256u, 1u, 65535u } },
            { ConfigParameter.TCPIP_MEMORY, new object[] { 8192u, 1024u, 4194303u } },
            { ConfigParameter.TCPIP_STARTWITHNAL, new object[] { false, false, true } },
            { ConfigParameter.TCPIP_TICKINTERVAL, new object[] { 10u, 1u, 1000u } },
            { ConfigParameter.TCPIP_TIMEREXECUTEPRIORITY, new object[] { 61u, 1u, 127u } },
            { ConfigParameter.TCPIP_TIMERIDEALPROCESSOR, new object[] { 0u, 0u, 63u } },
            { ConfigParameter.TCPIP_TIMERPRIORITY, new object[] { 60u, 0u, 126u } }
        };

        public static void GetConfigValues(ConfigParameter parameter, string instance, string subKey, out object defaultValue, out object minimumValue, out object maximumValue)
        {
            object[] values = Schema[parameter];
            defaultValue = values[0];
            minimumValue = values[1];
            maximumValue = values[2];
        }

        internal static object Default(ConfigParameter parameter) => Schema[parameter][0];

        /// <summary>The licence store holds no licence.</summary>
        public RT_LICENSE_INFO[] GetLicenses() => new RT_LICENSE_INFO[0];
    }

    /// <summary>A licence's details; the stand-in's store has none to give.</summary>
    public class LicenseInfo
    {
        public enum ProductEdition
        {
            RETAIL,
            EVAL
        }
    }
}
