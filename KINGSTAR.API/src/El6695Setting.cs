/*
 * Settings record with a Pdo number, input and output lengths, and a ForceDownload flag.
 */
namespace RennoLix.KINGSTAR
{
    public class El6695Setting : ModuleConfiguration
    {
        public int Pdo { get; set; }

        public int InputLength { get; set; }

        public int OutputLength { get; set; }

        public bool ForceDownload { get; set; }
    }
}
