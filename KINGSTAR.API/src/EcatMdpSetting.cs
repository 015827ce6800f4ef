/*
 * Settings record carrying a slot number, input and output lengths, and SdoCommand entries for a
 * slave.
 */
namespace RennoLix.KINGSTAR
{
    public class EcatMdpSetting : ModuleConfiguration
    {
        public int Slot { get; set; }

        public int InputLength { get; set; }

        public int OutputLength { get; set; }

        public SdoCommand[] SdoCommands { get; set; }
    }
}
