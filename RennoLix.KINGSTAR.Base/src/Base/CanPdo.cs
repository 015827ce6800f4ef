namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents a PDO command
    /// </summary>
    public class CanPdo
    {
        /// <summary>
        /// Specifies whether the PDO will be enabled or disabled
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// Variable length expected for this PDO. Maximum valid length depends on the module
        /// </summary>
        public int Length { get;set;}

        /// <summary>
        /// PDO index
        /// </summary>
        public ushort Index { get; set; }

        /// <summary>
        /// Specifies when PDO data will be read/written to device. Support values depends on the device
        /// </summary>
        public byte Trigger { get; set; }
    }
}
