/*
 * A CoE init command: target index and subindex, raw byte payload, comment, and adapt and
 * complete-access flags.
 */
using System.Collections.ObjectModel;

namespace ESIParser {
	public interface ICoEInitCmd {
		string Comment { get; set; }
		uint Index { get; set; }
		uint SubIndex { get; set; }
		ObservableCollection<byte> CommandData { get; set; }
		bool Adapt { get; set; }
		bool CompleteAccess { get; set; }
	}
}
