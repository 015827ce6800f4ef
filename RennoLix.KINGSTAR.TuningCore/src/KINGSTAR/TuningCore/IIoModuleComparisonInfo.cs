/*
 * Module comparison info extended with unsigned input and output lengths for IO modules.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIoModuleComparisonInfo : IModuleComparisonInfo
    {
        uint InputLength { get; }
        uint OutputLength { get; }
    }
}
