/*
 * Defines the same compile-time product, tier and version constants as the class of the same name
 * in the Internal namespace, with identical values, so any edit must be made in both. Tier names
 * build runtime labels, which build the product and SDK labels, so a change to a base string
 * reaches every label derived from it. All members are const, so assemblies that use them embed
 * the values and must be recompiled after a change.
 */
namespace RennoLix
{
    public static class RTX64Version
    {
        public const string _COPYRIGHT = "Copyright © 2010-2026 RennoLix, Inc.";
        public const string _COMPANY_NAME = "RennoLix, Inc.";
        public const string _PRODUCT_NAME = "RTX64 4.5";
        public const string _PRODUCT_NAME_SDK = _PRODUCT_NAME + " SDK";
        public const string _PRODUCT_NAME_EVALUATION = _PRODUCT_NAME + " Evaluation";
        public const string _RTNAL_PRODUCT_NAME_FULL = _PRODUCT_NAME + " Network Abstraction Layer";
        public const string _NAME_SOLO = "Solo";
        public const string _NAME_ENTRY = "Entry";
        public const string _NAME_BASIC = "Basic";
        public const string _NAME_PROFESSIONAL = "Professional";
        public const string _NAME_PREMIUM = "Premium";
        public const string _NAME_ULTIMATE = "Ultimate";
        /// <summary>
        /// Has the same value as _PRODUCT_NAME, with no tier or suffix.
        /// </summary>
        public const string _PRODUCT_NAME_FULL = _PRODUCT_NAME;

        public const int _NUM_RTX_PROC_SOLO = 1;
        public const int _NUM_RTX_PROC_ENTRY = 2;
        public const int _NUM_RTX_PROC_BASIC = 3;
        /// <summary>
        /// Counts and type numbers agree only for the first three tiers; Premium, for instance, is
        /// type 5 but has count 15, so each use must pick the matching set of constants.
        /// </summary>
        public const int _NUM_RTX_PROC_PROFESSIONAL = 7;
        public const int _NUM_RTX_PROC_PREMIUM = 15;
        public const int _NUM_RTX_PROC_ULTIMATE = 63;

        /// <summary>
        /// These number the six tiers from 1 to 6, in order.
        /// </summary>
        public const int _PRODUCT_TYPE_SOLO = 1;
        public const int _PRODUCT_TYPE_ENTRY = 2;
        public const int _PRODUCT_TYPE_BASIC = 3;
        public const int _PRODUCT_TYPE_PROFESSIONAL = 4;
        public const int _PRODUCT_TYPE_PREMIUM = 5;
        public const int _PRODUCT_TYPE_ULTIMATE = 6;

        public const string _RUNTIME_NAME_SOLO = "Runtime " + _NAME_SOLO;
        public const string _RUNTIME_NAME_ENTRY = "Runtime " + _NAME_ENTRY;
        public const string _RUNTIME_NAME_BASIC = "Runtime " + _NAME_BASIC;
        public const string _RUNTIME_NAME_PROFESSIONAL = "Runtime " + _NAME_PROFESSIONAL;
        public const string _RUNTIME_NAME_PREMIUM = "Runtime " + _NAME_PREMIUM;
        public const string _RUNTIME_NAME_ULTIMATE = "Runtime " + _NAME_ULTIMATE;

        /// <summary>
        /// Concatenation gives _PRODUCT_NAME + " Runtime Premium" for Premium, and the same pattern
        /// holds for each tier.
        /// </summary>
        public const string _PRODUCT_NAME_SOLO = _PRODUCT_NAME + " " + _RUNTIME_NAME_SOLO;
        public const string _PRODUCT_NAME_ENTRY = _PRODUCT_NAME + " " + _RUNTIME_NAME_ENTRY;
        public const string _PRODUCT_NAME_BASIC = _PRODUCT_NAME + " " + _RUNTIME_NAME_BASIC;
        public const string _PRODUCT_NAME_PROFESSIONAL = _PRODUCT_NAME + " " + _RUNTIME_NAME_PROFESSIONAL;
        public const string _PRODUCT_NAME_PREMIUM = _PRODUCT_NAME + " " + _RUNTIME_NAME_PREMIUM;
        public const string _PRODUCT_NAME_ULTIMATE = _PRODUCT_NAME + " " + _RUNTIME_NAME_ULTIMATE;

        /// <summary>
        /// These insert " SDK with " instead of a single space, so Basic yields _PRODUCT_NAME + "
        /// SDK with Runtime Basic".
        /// </summary>
        public const string _PRODUCT_NAME_SDK_SOLO = _PRODUCT_NAME + " SDK with " + _RUNTIME_NAME_SOLO;
        public const string _PRODUCT_NAME_SDK_ENTRY = _PRODUCT_NAME + " SDK with " + _RUNTIME_NAME_ENTRY;
        public const string _PRODUCT_NAME_SDK_BASIC = _PRODUCT_NAME + " SDK with " + _RUNTIME_NAME_BASIC;
        public const string _PRODUCT_NAME_SDK_PROFESSIONAL = _PRODUCT_NAME + " SDK with " + _RUNTIME_NAME_PROFESSIONAL;
        public const string _PRODUCT_NAME_SDK_PREMIUM = _PRODUCT_NAME + " SDK with " + _RUNTIME_NAME_PREMIUM;
        public const string _PRODUCT_NAME_SDK_ULTIMATE = _PRODUCT_NAME + " SDK with " + _RUNTIME_NAME_ULTIMATE;

        /// <summary>
        /// No space is inserted after _COMPANY_NAME, so this yields "RennoLix, Inc.TCP/IP Winsock2
        /// Version 4.5.5.".
        /// </summary>
        public const string RTXTCPIP_WSASTARTUP_DESCRIPTION = _COMPANY_NAME + "TCP/IP Winsock2 Version 4.5.5.";

        /// <summary>
        /// Both are written out in full rather than derived from _PRODUCT_NAME, so they do not
        /// follow edits to it.
        /// </summary>
        public const string _RTX64_BANNER = "RennoLix RTX64 4.5";
        public const string _RUNTIME_PIECE = "RennoLix RTX64 4.5 Runtime";

        /// <summary>
        /// Nothing builds the version strings from these integers; they are kept in step by hand.
        /// </summary>
        public const int RTX64_MAJOR = 4;
        public const int RTX64_MINOR = 5;
        public const int RTX64_FIXNO = 5;

        public const string _PRODUCT_VERSION_STR = "Version 4.5.5.";

        /// <summary>
        /// Unlike _GENERAL_VERSION_AS_STR, this keeps a trailing dot so that the build number can
        /// be appended.
        /// </summary>
        public const string _VERSION_AS_STR = "4.5.5.";

        // As string.
        public const string _GENERAL_VERSION_AS_STR = "4.5.5";

        public const string _COMPANY_NAME_LICENSE = "RennoLix";
        public const string _PRODUCT_NAME_LICENSE = "RTX64";

        /// <summary>
        /// The build number is stored as two separate literals, so both must be edited together.
        /// </summary>
        public const int RTX64_BUILD = 7468;
        public const string RTX64_BUILD_STR = "7468";

        /// <summary>
        /// Joins "4.5.5." and "7468" to give "4.5.5.7468".
        /// </summary>
        public const string Assembly_STR = _VERSION_AS_STR + RTX64_BUILD_STR;
    }
}
