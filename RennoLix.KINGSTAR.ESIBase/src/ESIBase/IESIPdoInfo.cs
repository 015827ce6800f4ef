/*
 * Read-only PDO and PDO-entry views that expose indices, entry bit lengths, a fixed flag and
 * slot-dependent indexing.
 */
using System.Collections.Generic;

namespace ESIBase {
	public interface IPdoInfo {
		uint Index { get; }
		IReadOnlyList<IPdoEntryInfo> Entries { get; }
		bool Fixed { get; }
		bool IndexDependOnSlot { get; }
	}

	public interface IPdoEntryInfo{
		uint Index { get;}
		uint SubIndex { get;}
		int BitLen { get;}
		bool IndexDependOnSlot { get;}
	}
}
