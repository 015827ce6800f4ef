/*
 * Plain settings record for one PDO entry: an enable flag, a length, an index and a trigger byte.
 */
namespace RennoLix.KINGSTAR
{
    public class CanPdo
    {
        public bool Enable { get; set; }

        public int Length { get; set; }

        public ushort Index { get; set; }

        public byte Trigger { get; set; }
    }
}
