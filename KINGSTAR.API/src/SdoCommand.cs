/*
 * One SDO command: an object index, a sub-index and raw data bytes.
 */
using System;

namespace RennoLix.KINGSTAR
{
    public class SdoCommand
    {
        public ushort Index { get; set; }

        public byte SubIndex { get; set; }

        public byte[] Data { get; set; }
    }
}
