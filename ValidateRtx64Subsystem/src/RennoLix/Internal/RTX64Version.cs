/*
 * Defines compile-time constants for product, runtime-tier and SDK names, per-tier processor
 * counts and product type codes, and version and build strings. Larger strings are built by
 * concatenating smaller constants, and the compiler resolves all of them, so declaration order
 * does not matter. Nothing is computed at run time.
 */
using System;

namespace RennoLix.Internal
{
    /// MANAGED CODE 
    /// 
    /// Statically held company and product data for the RTX, and RTX64 SDK product.
    public static class RTX64Version
    {
        public const string _COPYRIGHT = "Copyright © 2010-2026 Contoso Systems, Inc.";
        /// <summary>
        /// _COMPANY_NAME feeds the Winsock description string, while the shorter
        /// _COMPANY_NAME_LICENSE feeds _RTX64_BANNER, so editing one leaves the other's uses
        /// unchanged.
        /// </summary>
        public const string _COMPANY_NAME = "Contoso Systems, Inc.";

        // From version.rci
        // The RTX64 Runtime piece is no longer supported, but the names (and support) are still present because it can be useful to 
        //   query the RTX64 subsystem to see what processors are configured 
        public const string _PRODUCT_NAME = "RTX64 4.5";

        // RTX64 SDK
        public const string _PRODUCT_NAME_SDK = "RTX64 4.5 SDK";
        
        // RTX64 evaluation
        public const string _PRODUCT_NAME_EVALUATION = "RTX64 4.5 Evaluation";

        // RTX64 NAL
        public const string _RTNAL_PRODUCT_NAME_FULL = "RTX64 4.5 Network Abstraction Layer";

        // 64-Bit Runtime
        public const string _NAME_SOLO = "Solo";
        public const string _NAME_ENTRY = "Entry";
        public const string _NAME_BASIC = "Basic";
        public const string _NAME_PROFESSIONAL = "Professional";
        public const string _NAME_PREMIUM = "Premium";
        public const string _NAME_ULTIMATE = "Ultimate";
        /// <summary>
        /// Holds the same text as _PRODUCT_NAME but is a separate constant, so the two must be
        /// edited together to stay equal.
        /// </summary>
        public const string _PRODUCT_NAME_FULL = "RTX64 4.5";

        // To facilitate other code that may use these names
        public const int _NUM_RTX_PROC_SOLO = 1;
        /// <summary>
        /// Processor counts per tier, with the Solo count declared just above, run 1, 2, 3, 7, 15,
        /// 63 from Solo to Ultimate, and nothing in this class ties them to the type codes below.
        /// </summary>
        public const int _NUM_RTX_PROC_ENTRY = 2;
        public const int _NUM_RTX_PROC_BASIC = 3;
        public const int _NUM_RTX_PROC_PROFESSIONAL = 7;
        public const int _NUM_RTX_PROC_PREMIUM = 15;
        public const int _NUM_RTX_PROC_ULTIMATE = 63;
        /// <summary>
        /// Product type codes run 1 to 6 in tier order from Solo to Ultimate. From Basic on they
        /// differ from the processor counts, for example Professional is type 4 with count 7.
        /// </summary>
        public const int _PRODUCT_TYPE_SOLO = 1;
        public const int _PRODUCT_TYPE_ENTRY = 2;
        public const int _PRODUCT_TYPE_BASIC = 3;
        public const int _PRODUCT_TYPE_PROFESSIONAL = 4;
        public const int _PRODUCT_TYPE_PREMIUM = 5;
        public const int _PRODUCT_TYPE_ULTIMATE = 6;

        // Runtime product strings
        public const string _RUNTIME_NAME_SOLO = "Runtime " + _NAME_SOLO;
        /// <summary>
        /// Each runtime name is "Runtime " followed by the tier name, for example "Runtime Entry".
        /// </summary>
        public const string _RUNTIME_NAME_ENTRY = "Runtime " + _NAME_ENTRY;
        public const string _RUNTIME_NAME_BASIC = "Runtime " + _NAME_BASIC;
        public const string _RUNTIME_NAME_PROFESSIONAL = "Runtime " + _NAME_PROFESSIONAL;
        public const string _RUNTIME_NAME_PREMIUM = "Runtime " + _NAME_PREMIUM;
        public const string _RUNTIME_NAME_ULTIMATE = "Runtime " + _NAME_ULTIMATE;

        /// <summary>
        /// Each is _PRODUCT_NAME, a space and the runtime name, for example "RTX64 4.5 Runtime
        /// Solo".
        /// </summary>
        public const string _PRODUCT_NAME_SOLO = _PRODUCT_NAME + " " + _RUNTIME_NAME_SOLO;
        public const string _PRODUCT_NAME_ENTRY = _PRODUCT_NAME + " " + _RUNTIME_NAME_ENTRY;
        public const string _PRODUCT_NAME_BASIC = _PRODUCT_NAME + " " + _RUNTIME_NAME_BASIC;
        public const string _PRODUCT_NAME_PROFESSIONAL = _PRODUCT_NAME + " " + _RUNTIME_NAME_PROFESSIONAL;
        public const string _PRODUCT_NAME_PREMIUM = _PRODUCT_NAME + " " + _RUNTIME_NAME_PREMIUM;
        public const string _PRODUCT_NAME_ULTIMATE = _PRODUCT_NAME + " " + _RUNTIME_NAME_ULTIMATE;

        // SDK with product strings
        public const string _PRODUCT_NAME_SDK_SOLO = _PRODUCT_NAME_SDK + " with " + _RUNTIME_NAME_SOLO;
        /// <summary>
        /// Each is the SDK name, " with " and the runtime name, for example "RTX64 4.5 SDK with
        /// Runtime Entry".
        /// </summary>
        public const string _PRODUCT_NAME_SDK_ENTRY = _PRODUCT_NAME_SDK + " with " + _RUNTIME_NAME_ENTRY;
        public const string _PRODUCT_NAME_SDK_BASIC = _PRODUCT_NAME_SDK + " with " + _RUNTIME_NAME_BASIC;
        public const string _PRODUCT_NAME_SDK_PROFESSIONAL = _PRODUCT_NAME_SDK + " with " + _RUNTIME_NAME_PROFESSIONAL;
        public const string _PRODUCT_NAME_SDK_PREMIUM = _PRODUCT_NAME_SDK + " with " + _RUNTIME_NAME_PREMIUM;
        public const string _PRODUCT_NAME_SDK_ULTIMATE = _PRODUCT_NAME_SDK + " with " + _RUNTIME_NAME_ULTIMATE;

        // RTXTCPIP Description
        public const string RTXTCPIP_WSASTARTUP_DESCRIPTION = _COMPANY_NAME + "TCP/IP Winsock2" + " Version " + _VERSION_AS_STR;

        // Additional data for registring RTTCP/IP code
        public const string _RTX64_BANNER = _COMPANY_NAME_LICENSE + " " + _PRODUCT_NAME;
        /// <summary>
        /// Appends " Runtime" to the banner, which is the license company name, a space and
        /// _PRODUCT_NAME.
        /// </summary>
        public const string _RUNTIME_PIECE = _RTX64_BANNER + " Runtime";
        /// <summary>
        /// These numeric parts are not derived from _GENERAL_VERSION_AS_STR or _VERSION_AS_STR, so
        /// a version change has to touch all of them.
        /// </summary>
        public const int RTX64_MAJOR = 4;
        public const int RTX64_MINOR = 5;
        public const int RTX64_FIXNO = 5;
        /// <summary>
        /// A const may refer to one declared below it, so this gives "Version 4.5.5." including the
        /// trailing period.
        /// </summary>
        public const string _PRODUCT_VERSION_STR = "Version " + _VERSION_AS_STR;
        /// <summary>
        /// The trailing period lets Assembly_STR append the build number directly.
        /// </summary>
        public const string _VERSION_AS_STR = "4.5.5.";
        public const string _GENERAL_VERSION_AS_STR = "4.5.5";
        public const string _COMPANY_NAME_LICENSE = "Contoso";
        public const string _PRODUCT_NAME_LICENSE = "RTX64";
        
        /// <summary>
        /// The build number is held once as an int and once as a string, and the compiler does not
        /// keep the two in step.
        /// </summary>
        public const int RTX64_BUILD = 7468;
        public const string RTX64_BUILD_STR = "7468";
        /// <summary>
        /// Concatenates the version and build strings, giving "4.5.5.7468".
        /// </summary>
        public const string Assembly_STR = _VERSION_AS_STR + RTX64_BUILD_STR;
    }
}
