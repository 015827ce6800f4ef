/*
 * Byte-array SDO accessor with async read and write plus a Value getter.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface IBufferSdoObject
    {
        Task<byte[]> ReadAsync();

        byte[] Value { get; }

        Task WriteAsync(byte[] value);
    }
}
