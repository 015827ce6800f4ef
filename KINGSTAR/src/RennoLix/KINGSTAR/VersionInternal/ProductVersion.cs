/*
 * Holds the product name and version constants. Each version part is cut from VERSION on every
 * access by splitting at the dots. For example, 4.5.5.5326 gives MAJOR 4, BUILD 5326 and
 * MAJOR_MINOR 4.5.
 */
namespace RennoLix.KINGSTAR.VersionInternal
{
    internal static class ProductVersion
    {
        internal const string COPYRIGHT = "Copyright © 2025 Northwind Automation, Inc.";
        internal const string COMPANYNAME = "Northwind Automation";
        internal const string PRODUCTNAME = "KINGSTAR";
        public const string VERSION = "4.5.5.5326";
        public const string NETVERSION = VERSION;
        public static string MAJOR => VERSION.Split('.')[0];
        public static string MINOR => VERSION.Split('.')[1];
        public static string PATCH => VERSION.Split('.')[2];
        public static string BUILD => VERSION.Split('.')[3];
        public static string MAJOR_MINOR => $"{MAJOR}.{MINOR}";
    }
}
