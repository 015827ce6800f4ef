/*
 * Holds the product version and naming constants. The part properties split VERSION on dots, so
 * for 4.5.5.5326 MAJOR is 4, BUILD is 5326 and MAJOR_MINOR is 4.5.
 */
namespace RennoLix.KINGSTAR.VersionInternal
{
    static class ProductVersion
    {
        public const string VERSION = "4.5.5.5326";
        public const string NETVERSION = "4.5.5.5326";
        internal const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";
        internal const string COMPANYNAME = "RennoLix";
        internal const string PRODUCTNAME = "KINGSTAR";

        /// <summary>
        /// The string is split again on every access.
        /// </summary>
        public static string MAJOR { get { return VERSION.Split('.')[0]; } }
        public static string MINOR { get { return VERSION.Split('.')[1]; } }
        public static string PATCH { get { return VERSION.Split('.')[2]; } }
        public static string BUILD { get { return VERSION.Split('.')[3]; } }
        public static string MAJOR_MINOR { get { return MAJOR + "." + MINOR; } }
    }
}
