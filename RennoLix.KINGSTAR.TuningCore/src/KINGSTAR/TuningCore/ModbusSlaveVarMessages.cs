/*
 * Empty marker messages, sent after a type is selected or an array size is configured.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	public class ModbusVarTypeSelected
	{
		public ModbusVarTypeSelected()
		{ }
	}

	public class ModbusArraySizeConfigured
	{
		public ModbusArraySizeConfigured()
		{ }
	}
}
