/*
 * Module data for an I/O module, adding the input and output lengths that DataGenerator copies
 * from the I/O config.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class IoModuleData : ModuleData, IIoModuleComparisonInfo
    {
        public uint InputLength { get;   set; }
        public uint OutputLength { get;   set; }
    }
}
