/*
 * Extension methods that turn raw bytes into an object by passing them to
 * ESIDataReader.BytesToClass; the list form copies the bytes to an array first.
 */
using System.Collections.Generic;
using System.Linq;

namespace ESI42
{
    public static class DatReader
    {
        public static object ToClass(this List<byte> bytes)
        {
            return ESIDataReader.BytesToClass(bytes.ToArray());
        }

        public static object ToClass(this byte[] bytes)
        {
            return ESIDataReader.BytesToClass(bytes);
        }
    }
}
