/*
 * Describes one SDO entry. The internal constructor parses a 10-byte header followed by up to 64
 * value bytes.
 */
using System;

namespace RennoLix.KINGSTAR
{
    public class SdoEntryDescription
    {
        public UInt16 Index { get; set; }
        public byte SubIndex { get; set; }
        public byte ValueInfo { get; set; }
        public UInt16 DataType { get; set; }
        public UInt16 BitLength { get; set; }
        public UInt16 ObjectAccess { get; set; }
        public byte[] Data { get; set; }

        public SdoEntryDescription()
        {
            Index = 0;
            DataType = 0;
            ValueInfo = 0;
            DataType = 0;
            BitLength = 0;
            ObjectAccess = 0;
            Data = null;
        }

        internal SdoEntryDescription(byte[] InData)
        {
            // Header fields use BitConverter's machine byte order. A buffer shorter than 10 bytes
            // throws before any data is copied.
            Index = BitConverter.ToUInt16(InData, 0);
            SubIndex = InData[2];
            ValueInfo = InData[3];
            DataType = BitConverter.ToUInt16(InData, 4);
            BitLength = BitConverter.ToUInt16(InData, 6);
            ObjectAccess = BitConverter.ToUInt16(InData, 8);
            // Bits are rounded up to whole bytes, then capped at 64 and at the bytes left after
            // the header. BitLength 12 gives 2 bytes, 1000 gives 64, and 32 with a 13-byte buffer
            // gives 3.
            int MaxLength = BitLength / 8;
            if (BitLength > MaxLength * 8)
                MaxLength++;
            if (MaxLength > 64)
                MaxLength = 64;
            if (MaxLength > InData.Length - 10)
                MaxLength = InData.Length - 10;
            Data = new byte[MaxLength];
            Array.Copy(InData, 10, Data, 0, MaxLength);
        }
    }
}
