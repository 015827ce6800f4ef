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
            TCPIP_TIMERPRIORITY,
            InterruptPriority,
            NetworkInterfaceTransmitCompletePriority,
            NetworkRecvThreadPriority
        }

        /// <summary>A licence record of the licence store.</summary>
        public struct RT_LICENSE_INFO
        {
            public string featureName;
            public uint majorVersion;
            public RT_FEATURE_LICENSE_STATUS status;
            public RT_LICENSE_EXPIRATION_DATE expirationDate;
            public RT_LICENSE_ISSUE_DATE issueDate;
            public string dongleSerialNumber;
            public RT_LICENSE_OPTIONS options;
        }

        public enum RT_FEATURE_LICENSE_STATUS
        {
            RT_FEATURE_INVALID,
            RT_FEATURE_VALID,
            RT_FEATURE_VALID_MVSR_UNCHK,
            RT_FEATURE_EVAL,
            RT_FEATURE_EXPIRED,
            RT_FEATURE_EVAL_EXPIRED,
            RT_FEATURE_NOT_PRESENT,
            RT_FEATURE_NO_LICENSE,
            RT_FEATURE_BUNDLED,
            RT_FEATURE_ACTIVATING,
            RT_FEATURE_TAMPERED
        }

        public struct RT_LICENSE_EXPIRATION_DATE
        {
            public uint expirationDateYear;
            public uint expirationDateMonth;
            public uint expirationDateDay;
        }

        public struct RT_LICENSE_ISSUE_DATE
        {
            public uint issueDateYear;
            public uint issueDateMonth;
            public uint issueDateDay;
        }

        /// <summary>The licence's option string and the values decoded from it.</summary>
        public struct RT_LICENSE_OPTIONS
        {
            public string Raw;
            public int RtProcessors;
            public int RtCustomerId;
        }

        /// <summary>An issue date that compares by year, then month, then day.</summary>
        public struct RT_LICENSE_ISSUE_DATE_Wrapper
        {
            private readonly long _key;

            private RT_LICENSE_ISSUE_DATE_Wrapper(RT_LICENSE_ISSUE_DATE date) =>
                _key = (date.issueDateYear * 100L + date.issueDateMonth) * 100L + date.issueDateDay;

            public static explicit operator RT_LICENSE_ISSUE_DATE_Wrapper(RT_LICENSE_ISSUE_DATE date) => new RT_LICENSE_ISSUE_DATE_Wrapper(date);

            public static bool operator >(RT_LICENSE_ISSUE_DATE_Wrapper a, RT_LICENSE_ISSUE_DATE_Wrapper b) => a._key > b._key;

            public static bool operator <(RT_LICENSE_ISSUE_DATE_Wrapper a, RT_LICENSE_ISSUE_DATE_Wrapper b) => a._key < b._key;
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
            { ConfigParameter.TCPIP_TIMERPRIORITY, new object[] { 60u, 0u, 126u } },
            { ConfigParameter.InterruptPriority, new object[] { 64u, 1u, 127u } },
            { ConfigParameter.NetworkInterfaceTransmitCompletePriority, new object[] { 62u, 1u, 127u } },
            { ConfigParameter.NetworkRecvThreadPriority, new object[] { 62u, 1u, 127u } }
        };

        public static void GetConfigValues(ConfigParameter parameter, string instance, string subKey, out object defaultValue, out object minimumValue, out object maximumValue)
        {
            object[] values = Schema[parameter];
            defaultValue = values[0];
            minimumValue = values[1];
            maximumValue = values[2];
        }

        internal static object Default(ConfigParameter parameter) => Schema[parameter][0];

        /// <summary>The installed runtime's version: this stand-in's.</summary>
        public string RuntimeVersion => RTX64Version.Assembly_STR;

        /// <summary>The licence store holds no licence.</summary>
        public RT_LICENSE_INFO[] GetLicenses() => new RT_LICENSE_INFO[0];
    }

    /// <summary>A licence's details; the stand-in's store has none to give.</summary>
    public class LicenseInfo
    {
        public const string FeatureRuntime = "RTX64";
        public const string FeatureTCPIP = "TCP64";
        public const string FeatureVision = "VIS64";

        public enum ProductEdition
        {
            RETAIL,
            EVAL
        }
    }
}
