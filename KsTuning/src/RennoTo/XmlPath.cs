/*
 * Builds XPath strings from XmlDef names, each step ending in [1] so only the first matching
 * element is selected, with every config path nested under Config and then Root.
 */
namespace KsTuning.RennoTo
{
    public class XmlPath
    {
        public static string Root
        {
            get { return string.Format("/{0}[1]", XmlDef.KINGSTAR_V); }
        }

        public static string Config
        {
            get { return string.Format("{0}/{1}[1]", Root, XmlDef.config); }
        }

        public static string SaveHelper
        {
            get { return string.Format("{0}/{1}[1]", Config, XmlDef.d_SaveHelper); }
        }

        public static string MinimumSupportedVersion
        {
            // For example, this yields
            // /KINGSTAR_PLC_3p5[1]/config[1]/d_MinimumSupportedVersion[1].
            get { return string.Format("{0}/{1}[1]", Config, XmlDef.d_MinimumSupportedVersion); }
        }

        public static string ProjectVersion
        {
            get { return string.Format("{0}/{1}[1]", Config, XmlDef.d_ProjectVersion); }
        }
    }
}
