/*
 * BinaryReader that passes each value it reads through Log before returning it. This covers chars,
 * 16- and 32-bit integers, booleans and byte arrays, so reads can be traced. Chars are logged as a
 * string and byte arrays as space-separated hex, e.g. bytes 10 and 255 give "A FF".
 */
using System.IO;
using System.Linq;

namespace ESIBase43
{
    public class DebugBinaryReader : BinaryReader
    {
        public DebugBinaryReader(Stream input) : base(input)
        {

        }

        public override char[] ReadChars(int count)
        {
            var result = base.ReadChars(count);
            Log(new string(result));
            return result;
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
            var result = base.ReadBytes(count);
            Log(string.Join(" ", result.Select(b => b.ToString("X"))));
            return result;
        }

        /// <summary>
        /// Returns its argument unchanged; the overrides depend on this to hand the value read
        /// straight back to their caller.
        /// </summary>
        private T Log<T>(T arg)
        {
            return arg;
        }
    }
}
