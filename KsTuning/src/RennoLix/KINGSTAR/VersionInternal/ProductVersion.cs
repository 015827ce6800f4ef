namespace RennoLix.KINGSTAR.VersionInternal
{
    /// <summary>
    /// Class with constants, for program version etc. (holds single sourced versioning)
    ///Things like the program name must change in the wxi project as well!
    /// </summary>
    internal static class ProductVersion
    {
        internal const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";
        internal const string COMPANYNAME = "RennoLix";
        internal const string PRODUCTNAME = "FENBEVEL";
        /// <summary>
        /// The product version. Note: should be 2 or 3 integers separated by a dot.
        /// Note: When pre-release/unstable, the product version (filename of installer)
        /// should contain -unstable, if needed a build number and optionally alphabatical 'rating':
        /// for example: FENBEVEL-4.4.0.1804-unstable or FENBEVEL-4.4.0.1804-unstable
        /// Bump each version when a (SmartPublish) installer is made, from the Git Dashboard in VS.
        /// </summary>
        /// 
        /// !!IMPORTANT!!
        /// Make sure the assemblyversion (NUMBER.NUMBER.NUMBER.NUMBER) for the DLL files is always the same with the major_minor_patch (NUMBER.NUMBER.NUMBER) number of the VERSION
        /// Otherwise the getting the major/minor/patch numbers of the FENBEVEL version will not work
        /// 
        public const string VERSION = "4.5.5.5326";
        /// <summary>
        /// Kept equal to VERSION.
        /// </summary>
        public const string NETVERSION = "4.5.5.5326";

        public static string MAJOR
        {
            get
            {
                // Each part assumes VERSION has four dot-separated integers. For "4.5.5.5326",
                // MAJOR is "4" and BUILD is "5326". With fewer parts, indexing throws
                // IndexOutOfRangeException.
                return VERSION.Split('.')[0];
            }
        }
        public static string MINOR
        {
            get
            {
                return VERSION.Split('.')[1];
            }
        }
        public static string PATCH
        {
            get
            {
                return VERSION.Split('.')[2];
            }
        }
        public static string BUILD
        {
            get
            {
                return VERSION.Split('.')[3];
            }
        }
        public static string MAJOR_MINOR
        {
            get
            {
                // For "4.5.5.5326" this is "4.5".
                return MAJOR + "." + MINOR;
            }
        }
    }
}
