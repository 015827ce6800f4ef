namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents IOLink module
    /// </summary> 
    public class IoLinkSetting : ModuleConfiguration
    {
        /// <summary>
        /// The slot number where the module is placed on IOLink chain
        /// </summary>
        public int Slot { get; set; }

        /// <summary>
        /// Module version
        /// </summary>
        public byte Revision { get; set; }

        /// <summary>
        /// Indicates any diagnosis has occurred
        /// </summary>
        public byte Spdu { get; set; }

        /// <summary>
        /// Kept as a ushort, unlike the byte-sized Revision and Spdu.
        /// </summary>
        public ushort Control { get; set; }

        /// <summary>
        /// Expected input length from the module
        /// </summary>
        public int InputLength { get; set; }

        /// <summary>
        /// Expected output length from the module
        /// </summary>
        public int OutputLength { get; set; }
    }
}
