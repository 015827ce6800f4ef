/*
 * Base of the module settings types; holds their shared slave identifier.
 */
namespace RennoLix.KINGSTAR.Base
{
    public abstract class ModuleConfiguration
    {
        public int SlaveId { get; set; }
    }    
}
