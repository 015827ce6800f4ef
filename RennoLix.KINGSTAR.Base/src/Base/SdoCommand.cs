namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents Service Data Object, which provides access to CANopen devices
    /// </summary>
    public class SdoCommand
    {
        /// <summary>
        /// SDO Index
        /// </summary>
        public ushort Index { get; set; }

        /// <summary>
        /// SDO sub index
        /// </summary>
        public byte SubIndex { get; set; }

        /// <summary>
        /// Parameter value
        /// </summary>
        public byte[] Data { get; set; }
    }
}
