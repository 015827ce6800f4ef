/*
 * Names of the XML elements that XmlPath combines into paths for the config section.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public static class XmlDef
    {
        public static string KINGSTAR_V = "KINGSTAR_PLC_4p0";
        public static string config = "config";
        public static string d_SaveHelper = "d_SaveHelper";
        public static string d_MinimumSupportedVersion = "d_MinimumSupportedVersion";
        public static string d_ProjectVersion = "d_ProjectVersion";
    }
}
