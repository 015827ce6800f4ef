/*
 * SDO value display formats; Decimal is value 0 and therefore the default.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore {
	public enum SdoDataFormat {
		Decimal,
		Hexadecimal,
		Text
	}
}
