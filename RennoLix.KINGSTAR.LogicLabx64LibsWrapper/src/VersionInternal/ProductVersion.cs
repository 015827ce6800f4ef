/*
 * Product metadata constants. The public members sit in an internal class, so none is visible
 * outside this assembly.
 */
namespace RennoLix.KINGSTAR.VersionInternal
{
    internal static class ProductVersion
    {
        internal const string COPYRIGHT = "Copyright © 2022 RennoLix, Inc.";
        internal const string COMPANYNAME = "RennoLix";
        internal const string PRODUCTNAME = "KINGSTAR";
        public const string VERSION = "4.3.0.5000";
        public const string NETVERSION = "4.3.0.5000";
    }
}
