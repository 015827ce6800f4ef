/*
 * Sync manager contracts: one exposes a type string, and an extended one adds its PDOs.
 */
using System.Collections.Generic;

namespace ESIBase {
	public interface ISyncMangerType {
		string Type { get;}
	}

	public interface ISyncManagerWithPdo:ISyncMangerType {
		IReadOnlyList<IPdoInfo> Pdos { get;}
	}
}
