/*
 * Describes a PLC variable: its name, type and optional IEC type, data block, initial value, array
 * shape, group and attribute.
 */
namespace KsTuning.RennoTo
{
	public interface IPlcVar
	{
		string Name { get; }
		string Description { get; }
		string Type { get; }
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
