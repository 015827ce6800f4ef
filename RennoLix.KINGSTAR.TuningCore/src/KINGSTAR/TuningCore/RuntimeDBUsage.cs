using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// One record of a runtime using a device database: the host it runs on, the database and the
    /// time the runtime was created.
    /// </summary>
    public class RuntimeDBUsage
    {
        public string Host { get; set; }
        public DBType DBType { get; set; }
        public string DBPath { get; set; }
        public long RuntimeDBUseTime { get; set; }
    }
}
