/*
 * Gathers product identity and version text as compile-time string constants for other code to
 * reference.
 */
namespace RennoLix.KINGSTAR
{
    public static class ProductVersion
    {
        public const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";
        public const string COMPANYNAME = "RennoLix";
        public const string PRODUCTNAME = "KINGSTAR";
        /// <summary>
        /// Being const, these values are copied into referencing assemblies, which must be rebuilt
        /// after a change.
        /// </summary>
        public const string VERSION = "4.5.5.5326";
        public const string NETVERSION = "4.5.5.5326";
    }
}
