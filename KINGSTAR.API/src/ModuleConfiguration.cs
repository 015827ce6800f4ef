/*
 * Abstract base for the module settings records; it supplies the shared SlaveId property.
 */
namespace RennoLix.KINGSTAR
{
    public abstract class ModuleConfiguration
    {
        public int SlaveId { get; set; }
    }
}
