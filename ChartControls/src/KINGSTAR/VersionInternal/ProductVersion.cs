namespace RennoLix.KINGSTAR.VersionInternal
{
    /// <summary>
    /// This is a generated file.  Do not edit.
    /// </summary>
    internal static class ProductVersion
    {
        /// <summary>
        /// Product Copyright
        /// </summary>
        internal const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";

        /// <summary>
        /// Company Name
        /// </summary>
        internal const string COMPANYNAME = "RennoLix";

        /// <summary>
        /// Product Name
        /// </summary>
        internal const string PRODUCTNAME = "FENBEVEL";

        /// <summary>
        /// String Version
        /// </summary>
        public const string VERSION = "4.5.5.5326";

        /// <summary>
        /// Assembly Version (C++)
        /// </summary>
        public const string NETVERSION = "4.5.5.5326";

        /// <summary>
        /// Major Version
        /// </summary>
        public static string MAJOR
        {
            get => VERSION.Split('.')[0];
        }

        /// <summary>
        /// Minor Version
        /// </summary>
        public static string MINOR
        {
            get => VERSION.Split('.')[1];
        }

        /// <summary>
        /// Patch Version
        /// </summary>
        public static string PATCH
        {
            get => VERSION.Split('.')[2];
        }

        /// <summary>
        /// Build Version
        /// </summary>
        public static string BUILD
        {
            get => VERSION.Split('.')[3];
        }

        /// <summary>
        /// Major.Minor Version
        /// </summary>
        public static string MAJOR_MINOR
        {
            get => $"{MAJOR}.{MINOR}";
        }
    }
}
