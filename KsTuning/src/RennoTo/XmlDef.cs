/*
 * Holds the element names, including the versioned root element name, that XmlPath joins into
 * XPath strings for the project file's config section.
 */
namespace KsTuning.RennoTo
{
    public class XmlDef
    {
        public static string KINGSTAR_V = "KINGSTAR_PLC_3p5";

        #region config sec (config节点及后代)

        public static string config = "config";

        /// <summary>
        /// 存盘设置
        /// </summary>
        public static string d_SaveHelper = "d_SaveHelper";
         
        public static string d_MinimumSupportedVersion = "d_MinimumSupportedVersion";   //创建该工程所使用的KingStar最低版本
        public static string d_ProjectVersion = "d_ProjectVersion";     //该工程的版本，用于向上兼容
        #endregion
    }
}
