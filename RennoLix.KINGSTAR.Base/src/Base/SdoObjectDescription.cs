/*
 * Holds the description of one object, either empty from the public constructor or decoded from a
 * raw byte buffer by the internal constructor, with fixed offsets for the numeric fields and the
 * rest of the buffer taken as the name.
 */
using System;
using System.Text;
namespace RennoLix.KINGSTAR.Base
{
    public class SdoObjectDescription
    {
        public ushort Index { get; set; }         // Object index
        public ushort DataType { get; set; }     // Object data type
        public byte MaxSubIndex { get; set; }    // Number of subindexes
        public byte ObjectCode { get; set; }     // Object code
        public string Name { get; set; }           // Object name (ASCII)

        public SdoObjectDescription()
        {
            Index = 0;
            DataType = 0;
            MaxSubIndex = 0;
            ObjectCode = 0;
            Name = "";
        }

        /// <summary>
        /// Needs at least 6 bytes or the reads throw; the two 16-bit fields use the machine's byte
        /// order, and a buffer of exactly 6 bytes gives an empty name.
        /// </summary>
        internal SdoObjectDescription(byte[] Data)
        {
            Console.WriteLine(string.Format("SdoObjectDescription: {0}", Data.Length));
            Index = BitConverter.ToUInt16(Data, 0);
            DataType = BitConverter.ToUInt16(Data, 2);
            MaxSubIndex = Data[4];
            ObjectCode = Data[5];
            // Trim strips NUL padding from both ends of the name.
            Name = new string(Encoding.ASCII.GetChars(Data, 6, Data.Length - 6)).Trim('\0');
        }

    }

}
