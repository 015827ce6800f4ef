using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Unique identifier for a FieldSet.
    /// </summary>
    public struct FieldSetKey
    {
        // The number of bits to shift for the particular message.
        private static readonly int MESSAGE_TYPE_SHIFT = 8;

        /// <summary>
        /// The message type goes in the bits above bit 8 and the format id in the low 8 bits. For
        /// example, type 3 with id 5 gives 0x305. A format id above 255 spills into the type bits.
        /// </summary>
        public FieldSetKey(DbgMsgType dbgMsgType, int formatId)
        {
            Value = ((uint)dbgMsgType) << MESSAGE_TYPE_SHIFT;
            Value += (uint)formatId;
        }

        public FieldSetKey(DbgMsgType dbgMsgType, uint formatId) : this(dbgMsgType, (int)formatId)
        {
        }

        public DbgMsgType MessageType => (DbgMsgType)(Value >> MESSAGE_TYPE_SHIFT);

        /// <summary>
        /// Subtracts the type bits back out. For 0x305 this gives 5.
        /// </summary>
        public int FormatId => (int)(Value - (((int)MessageType) << MESSAGE_TYPE_SHIFT));

        public uint Value { get; }

        /// <summary>
        /// Equality uses the default struct comparison, which agrees with this hash because Value
        /// is the only field.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();
    }
}
