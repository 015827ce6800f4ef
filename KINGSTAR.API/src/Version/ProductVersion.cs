/*
 * Compile-time string constants; const values are copied into assemblies that reference them, so
 * changing one needs those assemblies rebuilt. VERSION and NETVERSION hold the same value, so keep
 * them in step.
 */
namespace RennoLix.KINGSTAR.Version
{
    public static class ProductVersion
    {
        public const string COPYRIGHT = "Copyright © 2021 RennoLix, Inc.";
        public const string COMPANYNAME = "RennoLix, Inc.";
        public const string PRODUCTNAME = "KINGSTAR";
        public const string VERSION = "3.8.2.5114";
        public const string NETVERSION = "3.8.2.5114";
    }
}
