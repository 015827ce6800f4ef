/*
 * Settings record for one slot: Revision and Spdu bytes, a 16-bit Control word, and input and
 * output lengths.
 */
namespace RennoLix.KINGSTAR
{
    public class IoLinkSetting : ModuleConfiguration
    {
        public int Slot { get; set; }

        public byte Revision { get; set; }

        public byte Spdu { get; set; }

        public ushort Control { get; set; }

        public int InputLength { get; set; }

        public int OutputLength { get; set; }
    }
}
