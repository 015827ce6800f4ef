using RennoLix.KINGSTAR.VersionInternal;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// All assemblies will have this attribute
// Since internal, this attribute will be overwritten by subsequent assemblyinfo.cs files automatically
// Note the Copyright needs to be manually set for each assembly compiled
[assembly: AssemblyProduct(ProductVersion.PRODUCTNAME)]
[assembly: AssemblyCompany(ProductVersion.COMPANYNAME)]
[assembly: AssemblyCopyright(ProductVersion.COPYRIGHT)]
[assembly: ComVisible(false)]

[assembly: AssemblyVersion(ProductVersion.NETVERSION)]

namespace RennoLix.KINGSTAR.VersionInternal
{
    internal static class ProductVersion
    {
        internal const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";
        internal const string COMPANYNAME = "RennoLix";
        internal const string PRODUCTNAME = "KINGSTAR";
        public const string VERSION = "4.5.5.5326";
        /// <summary>
        /// AssemblyVersion takes this value, and attribute arguments must be compile-time
        /// constants, which is why it is const rather than derived from VERSION.
        /// </summary>
        public const string NETVERSION = "4.5.5.5326";
        /// <summary>
        /// Each part property splits VERSION on '.' on every read and returns one index; with
        /// "4.5.5.5326", MAJOR is "4" and BUILD is "5326", and a VERSION with fewer parts makes the
        /// higher indexes throw.
        /// </summary>
        public static string MAJOR
        {
            get
            {
                const int part = 0;
                var parts = VERSION.Split('.');
                return parts[part];
            }
        }

        public static string MINOR
        {
            get
            {
                const int part = 1;
                var parts = VERSION.Split('.');
                return parts[part];
            }
        }

        public static string PATCH
        {
            get
            {
                const int part = 2;
                var parts = VERSION.Split('.');
                return parts[part];
            }
        }

        public static string BUILD
        {
            get
            {
                const int part = 3;
                var parts = VERSION.Split('.');
                return parts[part];
            }
        }

        public static string MAJOR_MINOR
        {
            get
            {
                // The string on the left makes the char '.' concatenate rather than add, giving
                // "4.5".
                return MAJOR + '.' + MINOR;
            }
        }
    }
}
