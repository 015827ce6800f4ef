/*
 * Reads like BinaryReader, but passes each value read by the six overridden methods through Log
 * before returning it. Log returns its argument as is, so results match the base reader. Other
 * BinaryReader reads are not overridden and skip Log.
 */
using System.IO;
using System.Linq;

namespace ESIBase
{
    public class DebugBinaryReader : BinaryReader
    {
        public DebugBinaryReader(Stream input) : base(input)
        {
        }

        public override char[] ReadChars(int count)
        {
            var chars = base.ReadChars(count);

            Log(new string(chars));
            return chars;
        }

        public override ushort ReadUInt16()
        {
            return Log(base.ReadUInt16());
        }

        public override uint ReadUInt32()
        {
            return Log(base.ReadUInt32());
        }

        public override int ReadInt32()
        {
            return Log(base.ReadInt32());
        }

        public override bool ReadBoolean()
        {
            return Log(base.ReadBoolean());
        }

        public override byte[] ReadBytes(int count)
        {
            var bytes = base.ReadBytes(count);

            // Each byte is written as unpadded hex and joined with spaces, so {0x0A, 0xFF} becomes
            // "A FF".
            Log(string.Join(" ", bytes.Select(b => b.ToString("X"))));
            return bytes;
        }

        T Log<T>(T arg)
        {
            return arg;
        }
    }
}
