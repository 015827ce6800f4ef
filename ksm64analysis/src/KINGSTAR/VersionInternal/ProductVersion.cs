/*
 * Version constants plus accessors that split VERSION on dots, splitting again on every access.
 * For example, "4.5.5.5326" gives MAJOR "4", BUILD "5326" and MAJOR_MINOR "4.5".
 */
namespace RennoLix.KINGSTAR.VersionInternal
{
    static class ProductVersion
    {
        internal const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";
        internal const string COMPANYNAME = "RennoLix";
        internal const string PRODUCTNAME = "KINGSTAR";

        public const string VERSION = "4.5.5.5326";

        public const string NETVERSION = "4.5.5.5326";


        #region for KingStarAdminConsole

        /// <summary>
        /// Indexes 0 to 3 require VERSION to have at least four dot-separated parts.
        /// </summary>
        public static string MAJOR { get { return VERSION.Split('.')[0]; } }

        public static string MINOR { get { return VERSION.Split('.')[1]; } }

        public static string PATCH { get { return VERSION.Split('.')[2]; } }

        public static string BUILD { get { return VERSION.Split('.')[3]; } }
        /// <summary>
        /// Version Major and Minor used in solution
        /// </summary>
        public static string MAJOR_MINOR { get { return ProductVersion.MAJOR + "." + ProductVersion.MINOR; } }
        #endregion
    }
}
