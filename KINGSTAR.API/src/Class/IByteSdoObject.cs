/*
 * Byte-typed SDO accessor with async read and write plus a Value getter.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface IByteSdoObject
    {
        Task<byte> ReadAsync();

        byte Value { get; }

        Task WriteAsync(byte value);
    }
}
