/*
 * Carries the module config whose index changed, exposed read-only as Sender.
 */
namespace KsTuning
{
    public class ModuleConfigIndexChanged
    {
        public ModuleConfigIndexChanged(IModuleConfig sender)
        {
            Sender = sender;
        }

        public IModuleConfig Sender { get; }
    }
}
