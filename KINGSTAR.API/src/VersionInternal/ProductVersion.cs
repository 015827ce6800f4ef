/*
 * Holds compile-time product and version strings and splits the dotted version into its four parts
 * on each property read.
 */
using System;

namespace RennoLix.KINGSTAR.VersionInternal
{
    static internal class ProductVersion
    {
        internal const string COPYRIGHT = "Copyright © 2025 Example Motion Works, Inc.";
        internal const string COMPANYNAME = "Example Motion Works";
        internal const string PRODUCTNAME = "KINGSTAR";

        public const string VERSION = "4.5.5.5326";
        public const string NETVERSION = "4.5.5.5326";

        /// <summary>
        /// Each part property splits VERSION on dots at every access; for "4.5.5.5326", MAJOR is
        /// "4" and BUILD is "5326", so MAJOR_MINOR gives "4.5".
        /// </summary>
        public static string MAJOR { get { return VERSION.Split('.')[0]; } }
        public static string MINOR { get { return VERSION.Split('.')[1]; } }
        public static string PATCH { get { return VERSION.Split('.')[2]; } }
        public static string BUILD { get { return VERSION.Split('.')[3]; } }

        public static string MAJOR_MINOR { get { return MAJOR + "." + MINOR; } }
    }
}
