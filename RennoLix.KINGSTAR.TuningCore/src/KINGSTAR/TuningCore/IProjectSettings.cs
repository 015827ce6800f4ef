/*
 * Read-only project settings: a debug mode flag and the recent files data.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectSettings
    {
        bool IsDebugMode { get; }
        IEnumerable<string> RecentFilesData { get; }
    }
}
