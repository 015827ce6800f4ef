/*
 * Builds fixed element paths into the project XML, with each step selecting the first matching
 * element; Config, for example, is "/KINGSTAR_PLC_4p0[1]/config[1]".
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public static class XmlPath
    {
        public static string Root { get { return "/" + XmlDef.KINGSTAR_V + "[1]"; } }

        public static string Config { get { return Root + "/" + XmlDef.config + "[1]"; } }

        public static string SaveHelper { get { return Config + "/" + XmlDef.d_SaveHelper + "[1]"; } }

        public static string MinimumSupportedVersion { get { return Config + "/" + XmlDef.d_MinimumSupportedVersion + "[1]"; } }

        public static string ProjectVersion { get { return Config + "/" + XmlDef.d_ProjectVersion + "[1]"; } }
    }
}
