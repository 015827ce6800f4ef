/*
 * Enums for PLC variables: offset units tagged with a type length, type-matching modes,
 * attributes, and combinable flags for the variable-selection dialog.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore {
	public enum IoVarOffsetUnit {
		[global::ESIBase.TypeLength(1)]
		Bit = 0,
		[global::ESIBase.TypeLength(8)]
		Byte = 1
	}

	public enum PLCVARTYPES {
		FIXED = 0,
		SAMESIZE = 1,
		ALL = 2,
	}

	public enum PlcVarAttribute {
		None = 0,
		Retain = 0x01,
		/// <summary>
		/// Constant includes the Retain bit, so its value is 3.
		/// </summary>
		Constant = 0x02 | Retain
	}

	/// <summary>
	/// Flags for 'select variables' dialog window.
	/// </summary>
	[Flags]
	public enum PLCVARASSIGN_FLAG {
		NO_FLAG = 0,
		ONLYAUTO = 1 << 0,
		ONLYSIMPLE = 1 << 1,
		ALLOWARRAYS = 1 << 2,
		HIDEDIALOG = 1 << 3,
		ASKDELETEAUTO = 1 << 4
	}
}
