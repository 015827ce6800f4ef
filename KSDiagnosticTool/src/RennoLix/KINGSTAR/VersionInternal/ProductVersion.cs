/*
 * Holds product identity strings and a dotted four-part version; the part properties split that
 * version again on every read.
 */
using System;

namespace RennoLix.KINGSTAR.VersionInternal
{
    static class ProductVersion
    {
        internal const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";
        internal const string COMPANYNAME = "RennoLix";
        internal const string PRODUCTNAME = "KINGSTAR";

        public const string VERSION = "4.5.5.5326";
        public const string NETVERSION = "4.5.5.5326";

        /// <summary>
        /// Each part re-splits VERSION on '.', so BUILD needs at least four parts or the index
        /// throws.
        /// </summary>
        public static string MAJOR => VERSION.Split('.')[0];
        public static string MINOR => VERSION.Split('.')[1];
        public static string PATCH => VERSION.Split('.')[2];
        public static string BUILD => VERSION.Split('.')[3];
        /// <summary>
        /// With VERSION 4.5.5.5326 this gives "4.5", which the window uses in its diagnostic save
        /// folder path.
        /// </summary>
        public static string MAJOR_MINOR => $"{MAJOR}.{MINOR}";
    }
}
