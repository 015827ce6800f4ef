/*
 * Two enums with explicit values: a simple control mode and a value conversion type.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public enum SimpleControlMode {
		Position = 0,
		Velocity = 1,
		Torque = 2
	}

	public enum ValueConversionType {
		None = 0,
		AxPlusB = 1,
		MinToMax = 2
	}
}
