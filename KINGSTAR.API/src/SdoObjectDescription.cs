/*
 * Describes one SDO object. The internal constructor reads a 6-byte header in machine byte order,
 * then a 64-byte name.
 */
using System.Text;
using System;

namespace RennoLix.KINGSTAR
{
    public class SdoObjectDescription
    {
        public UInt16 Index { get; set; }
        public UInt16 DataType { get; set; }
        public byte MaxSubIndex { get; set; }
        public byte ObjectCode { get; set; }
        public String Name { get; set; }

        public SdoObjectDescription()
        {
            Index = 0;
            DataType = 0;
            MaxSubIndex = 0;
            ObjectCode = 0;
            Name = "";
        }

        internal SdoObjectDescription(byte[] Data)
        {
            Index = BitConverter.ToUInt16(Data, 0);
            DataType = BitConverter.ToUInt16(Data, 2);
            MaxSubIndex = Data[4];
            ObjectCode = Data[5];
            // Reads 64 ASCII bytes from offset 6, so the buffer needs at least 70 bytes, then
            // trims NUL padding from both ends.
            Name = new string(Encoding.ASCII.GetChars(Data, 6, 64)).Trim('\0');
        }
    }
}
