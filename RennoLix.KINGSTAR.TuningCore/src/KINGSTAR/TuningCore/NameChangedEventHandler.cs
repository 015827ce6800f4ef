/*
 * Event signature carrying the sender plus the old and new name strings.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public delegate void NameChangedEventHandler(object sender, string oldName, string newName);
}
