using System;
using System.Text;

namespace RennoLix.KINGSTAR.Base
{
    /// <summary>
    /// Represents log channel
    /// </summary>
    public class KsLogChannel
    {
        /// <summary>
        /// Source of the log 
        /// </summary>
        public KsLogSource Source;
        
        /// <summary>
        /// Index of the source
        /// </summary>
        public int Index;

        /// <summary>
        /// Variable to follow
        /// </summary>
        internal int _variable;
        
        /// <summary>
        /// (v4.1)  Property that can be registered to SubsystemLogChannel
        /// </summary>
        public int Offset;
        /// <summary>
        /// Property that can be registered to SubsystemLogChannel
        /// </summary>
        public KsLogDataType DataType;

        /// <summary>
        /// Source handle. 4 low-bytes are dedicated for source index and 4 high-bytes indicate variable. 
        /// </summary>
        public UInt64 SourceHandle
        {
            // Index fills bytes 0 to 3 and _variable fills bytes 4 to 7, in the host's byte order;
            // on little-endian, Index 2 with variable 5 gives 0x0000000500000002.
            get
            {
                var bytes = new byte[8];
                Array.Copy(BitConverter.GetBytes(Index), bytes, 4);
                Array.Copy(BitConverter.GetBytes(_variable), 0, bytes, 4, 4);
                return BitConverter.ToUInt64(bytes, 0);
            }
            set
            {
                // This is the exact inverse of the getter, so setting a handle overwrites both
                // Index and the variable.
                var bytes = BitConverter.GetBytes(value);
                Index = BitConverter.ToInt32(bytes, 0);
                _variable = BitConverter.ToInt32(bytes, 4);
            }
        }

        /// <summary>
        /// Variable that is followed
        /// </summary>
        public KsLogVariable Variable
        {
            // Stored as a plain int so SourceHandle can pack it; an undefined enum value still
            // casts back without error.
            set { _variable = (int) value; }
            get { return (KsLogVariable) _variable; }
        }
    }
}
