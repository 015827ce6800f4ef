/*
 * Declares the command-line switches twice: as enum members, each marked with a CmdParamType flag,
 * and as string constants that carry a leading dash.
 */
using RennoLix.KINGSTAR.Local;

namespace KINGSTAR
{
    public enum CmdParameter
    {
        [CmdParamType(false)]
        instanceid,
        [CmdParamType(false)]
        idealprocessor,
        [CmdParamType(true)]
        force,
    }
    public static class CmdParameters
    {
        public const string INSTANCE_ID = "-instanceid";
        public const string IDEAL_PROCESSOR = "-idealprocessor";
        public const string FORCE = "-force";
    }
}
