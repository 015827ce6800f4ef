/*
 * Collects the devices, modules and vendors gathered by BaseExtraDBReader; as hash sets, entries
 * that compare equal are stored once.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class BaseExtraDBData
    {
        public HashSet<DBDevice> Devices { get; } = new HashSet<DBDevice>();
        public HashSet<DBModule> Modules { get; } = new HashSet<DBModule>();
        public HashSet<DBVendor> Vendors = new HashSet<DBVendor>();
    }
}
