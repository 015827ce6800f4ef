/*
 * Creates IoVar instances in one of three ways: from a PLC variable with a bit range, from a PLC
 * variable with an IO length, or from raw text fields.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIoVarFactory
    {
        IoVar CreateIoVar(IPlcVar plcVar, string bitRange);
        IoVar CreateIoVar(IPlcVar plcVar, uint ioLength);
        IoVar CreateIoVar(string name, string type, int? arrayLenght, string bitRange, string desc, string address, string group);
    }
}
