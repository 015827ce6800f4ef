/*
 * Read-only description of a PLC variable: its name, description, type, data block, auto flag,
 * initial value, array size and dimensions, group and attribute.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IPlcVar
    {
        string Name { get; }
        string Description { get; }
        string Type { get; }
        /// <summary>
        /// GetIecType returns a nullable IEC_Type alongside the string Type, so a caller can get no
        /// IEC type back.
        /// </summary>
        IEC_Type? GetIecType();
        string DataBlock { get; }
        bool IsAuto { get; }
        object InitValue { get; }
        bool IsDataBlock { get; }
        int? ArraySize { get; }
        int[] Dims { get; }
        string Group { get; }
        PlcVarAttribute Attribute { get; }
    }
}
