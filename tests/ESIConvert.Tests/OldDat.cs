using System;
using System.IO;
using System.Text;
using ESI42;

namespace ESIConvert.Tests
{
    /// <summary>
    /// Writes records of the old binary database: each one an 8-byte header (length, type code,
    /// nesting level) and its fields, strings as a 32-bit length and their characters.
    /// </summary>
    internal sealed class OldDat
    {
        private readonly MemoryStream stream = new MemoryStream();

        public OldDat Record(ESIDataDefinitions.DataType type, int level, params object[] fields)
        {
            var payload = new MemoryStream();
            using (var writer = new BinaryWriter(payload, Encoding.UTF8, true))
            {
                foreach (var field in fields)
                {
                    switch (field)
                    {
                        case string s: writer.Write(s.Length); writer.Write(s.ToCharArray()); break;
                        case int i: writer.Write(i); break;
                        case uint u: writer.Write(u); break;
                        case bool b: writer.Write(b); break;
                        default: throw new ArgumentException(field?.GetType().Name);
                    }
                }
            }
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write((uint)(ESIDataDefinitions.HEADER_SIZE + payload.Length));
                writer.Write((ushort)type);
                writer.Write((ushort)level);
                writer.Write(payload.ToArray());
            }
            return this;
        }

        public byte[] ToArray() => stream.ToArray();
    }
}
