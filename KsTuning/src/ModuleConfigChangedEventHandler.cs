/*
 * Declares the callback signature for module config change notifications.
 */
namespace KsTuning
{
	public delegate void ModuleConfigChangedEventHandler(object sender, ModuleConfigChangedEventArgs e);
}
