namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// This structure represent an output to which the register value defined in the structure will be written
    /// </summary>
    public class McOutput
    {
        public bool Axis{ get; set; }

        public int Index { get; set; }

        public int Offset { get; set; }
    }
}
