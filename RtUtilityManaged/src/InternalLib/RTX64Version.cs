namespace RennoLix.InternalLib
{
    internal static class RTX64Version
    {
        public const string _COPYRIGHT               = "Copyright © 2010-2023 RennoLix, Inc.";
        public const string _COMPANY_NAME            = "RennoLix, Inc.";
        public const string _RTNAL_PRODUCT_NAME_FULL = "RTX64 4.5 Network Abstraction Layer";
        public const string _PRODUCT_NAME_FULL       = "RTX64 4.5";
        public const string _VERSION_AS_STR          = "4.5.0.";
        public const int RTX64_BUILD                 = 6850;
        public const string RTX64_BUILD_STR          = "6850";
        /// <summary>
        /// Equals the version prefix followed by the build string, so the prefix, the integer build
        /// and the build string must change together.
        /// </summary>
        public const string Assembly_STR             = "4.5.0.6850";
        public const string MAJOR                    = "4";
        public const string MINOR                    = "5";
    }
}
