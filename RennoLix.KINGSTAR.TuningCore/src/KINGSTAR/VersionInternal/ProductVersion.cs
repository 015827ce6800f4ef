/*
 * Holds product identity strings and the dotted VERSION string. SubsystemDataLoader compares a
 * project file's major version with the major part of VERSION.
 */
namespace RennoLix.KINGSTAR.VersionInternal
{
    static internal class ProductVersion
    {
        //Copyright
        internal const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";
        //CompanyName
        internal const string COMPANYNAME = "RennoLix";
        //ProductName
        internal const string PRODUCTNAME = "KINGSTAR";

        //当前版本
        public const string VERSION = "4.5.5.5326"; // 主要.次要.补丁.构建  
        public const string NETVERSION = "4.5.5.5326"; // 主要.次要.补丁.构建  

        #region ### AssemblyVersion/AssemblyFileVersion 用 ###
        //主要
        public static string MAJOR
        {
            // Each part property splits VERSION again on every read: with 4.5.5.5326, MAJOR is 4,
            // BUILD is 5326 and MAJOR_MINOR is 4.5. A VERSION with fewer than four parts would
            // make BUILD throw.
            get { return VERSION.Split('.')[0]; }
        }

        //次要
        public static string MINOR
        {
            get { return VERSION.Split('.')[1]; }
        }

        //补丁
        public static string PATCH
        {
            get { return VERSION.Split('.')[2]; }
        }

        //构建
        public static string BUILD
        {
            get { return VERSION.Split('.')[3]; }
        }
        #endregion

        public static string MAJOR_MINOR
        {
            get { return MAJOR + "." + MINOR; }
        }
    }
}
