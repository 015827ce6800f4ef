/*
 * Exposes a replaceable collection of additional KSSetting items.
 */
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser {
	public interface IAdditionalSettingsOwner {
		SmartCollection<KSSetting> AdditionalSettings { get; set; }
	}
}
