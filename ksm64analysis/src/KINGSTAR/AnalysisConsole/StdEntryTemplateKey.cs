using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Packs message type, format id and log source into one uint: type from bit 16 up, format id
    /// in bits 8 to 15, source in the low byte. Example: type 3, format 5, source 2 gives
    /// 3&lt;&lt;16 + 5&lt;&lt;8 + 2 = 197890.
    /// </summary>
    public struct StdEntryTemplateKey
    {
        /// <summary>
        /// Fields are added, not masked, so a format id above 255 or a source above 255 spills into
        /// the next field and the getters read it back wrong.
        /// </summary>
        public StdEntryTemplateKey(DbgMsgType dbgMsgType, int formatId, KsLogSource ksLogSource)
        {
            Value = (uint)dbgMsgType << MESSAGE_TYPE_SHIFT;
            Value += (uint)formatId << FORMAT_ID_SHIFT;
            Value += (uint)ksLogSource;
        }

        private static readonly int MESSAGE_TYPE_SHIFT = 16;// upper 2 bytes are message type
        private static readonly int FORMAT_ID_SHIFT = 8;

        public DbgMsgType MessageType => (DbgMsgType)(Value >> MESSAGE_TYPE_SHIFT);
        public int FormatId => GetFormatAndSource() >> FORMAT_ID_SHIFT;
        public KsLogSource LogSource => (KsLogSource)(GetFormatAndSource() - (FormatId << FORMAT_ID_SHIFT));
        public uint Value { get; }

        /// <summary>
        /// Equal packed values give equal hashes, so the key works as a dictionary key.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();

        /// <summary>
        /// to be faster, we will calculate ourself instead of using >> and & comparison
        /// </summary>
        private int GetFormatAndSource() => (int)(Value - ((int)MessageType << MESSAGE_TYPE_SHIFT));
    }
}
