/*
 * Event signature passing the sender and a ModuleConfigChangedEventArgs to subscribers.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public delegate void ModuleConfigChangedEventHandler(object sender, ModuleConfigChangedEventArgs e);
}
