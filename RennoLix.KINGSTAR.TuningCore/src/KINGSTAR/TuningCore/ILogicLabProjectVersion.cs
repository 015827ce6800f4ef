/*
 * Writes version info and reads back the project version and the minimum supported version string.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ILogicLabProjectVersion
    {
        void WriteVersionInfo();
        Version ReadProjectVersion();
        string ReadMinSupportedVersion();
    }
}
