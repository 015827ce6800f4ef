/*
 * Describes one log channel. Index and the internal _variable field together form the 64-bit
 * SourceHandle, and Variable is an enum view of the same _variable, so setting either property
 * changes the other.
 */
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR
{
    public class KsLogChannel
    {
        public KsLogSource Source;

        public int Index;

        internal int _variable;

        public int Offset;

        public KsLogDataType DataType;

        /// <summary>
        /// The low 4 bytes, in machine byte order, go to Index and the high 4 bytes to _variable.
        /// On a little-endian machine, handle 0x0000000500000003 gives Index 3 and _variable 5, and
        /// the getter rebuilds the same value.
        /// </summary>
        public ulong SourceHandle
        {
            set
            {
                byte[] values = BitConverter.GetBytes(value);
                Index = BitConverter.ToInt32(values, 0);
                _variable = BitConverter.ToInt32(values, 4);
            }
            get
            {
                byte[] values = new byte[8];
                Array.Copy(BitConverter.GetBytes(Index), 0, values, 0, 4);
                Array.Copy(BitConverter.GetBytes(_variable), 0, values, 4, 4);
                return BitConverter.ToUInt64(values, 0);
            }
        }

        public KsLogVariable Variable
        {
            set
            {
                _variable = (int)value;
            }
            get
            {
                return (KsLogVariable)_variable;
            }
        }
    }
}
