// Stands in for the real-time subsystem's side: its view of the machine (the host's logical processors).
using System;

namespace RennoLix.RTX64.Config
{
    public class Machine : RTX64Object
    {
        public Machine() : base("Config.Machine")
        {
        }

        public uint NumberLogicalCores => (uint)Environment.ProcessorCount;
    }
}
