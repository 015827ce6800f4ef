/*
 * Holds two startup-run lists: apps to enable, each with an executable path and argument, and apps
 * to disable, given by name only. Both lists start empty rather than null, so callers can add to
 * them without a null check, though the setters can still replace them.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AppCore
{
    public class BootUpRegistrySetting
    {
        public BootUpRegistrySetting()
        {
            EnableRunList = new List<EnableRunInfo>();
            DisableRunList = new List<DisableRunInfo>();
        }

        public List<EnableRunInfo> EnableRunList { get; set; }

        public List<DisableRunInfo> DisableRunList { get; set; }
    }

    public class EnableRunInfo
    {
        public EnableRunInfo() { }

        public EnableRunInfo(string appName, string exePath, string exeArg)
        {
            AppName = appName;
            ExePath = exePath;
            ExeArgument = exeArg;
        }

        public string AppName { get; set; }
        public string ExePath { get; set; }
        public string ExeArgument { get; set; }
    }

    public class DisableRunInfo
    {
        public DisableRunInfo() { }

        public DisableRunInfo(string appName)
        {
            AppName = appName;
        }

        public string AppName { get; set; }
    }
}
