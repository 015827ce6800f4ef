/*
 * Settings record that names a device alongside the inherited SlaveId.
 */
namespace RennoLix.KINGSTAR
{
    public class EsiSetting : ModuleConfiguration
    {
        public string DeviceName { get; set; }
    }
}
