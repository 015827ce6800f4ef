// Stands in for the real-time subsystem's side: its view of the machine (the host's logical processors: LogicalCores=
// in subsystem.txt, else the machine's).
using System;

namespace RennoLix.RTX64.Config
{
    public class Machine : RTX64Object
    {
        public Machine() : base("Config.Machine")
        {
        }

        public uint NumberLogicalCores
        {
            get
            {
                uint cores = StandIn.Get("LogicalCores", 0u);
                return cores > 0 ? cores : (uint)Environment.ProcessorCount;
            }
        }
    }
}
