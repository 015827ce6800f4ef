/*
 * Settings record that adds a CanId, receive and transmit CanPdo arrays and SdoCommand entries to
 * the inherited SlaveId.
 */
namespace RennoLix.KINGSTAR
{
    public class CanOpenSetting : ModuleConfiguration
    {
        public int CanId { get; set; }

        public CanPdo[] RxPdos { get; set; }

        public CanPdo[] TxPdos { get; set; }

        public SdoCommand[] SdoCommands { get; set; }
    }
}
