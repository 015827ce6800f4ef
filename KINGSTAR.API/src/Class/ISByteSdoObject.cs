/*
 * Signed-byte SDO accessor with async read and write plus a Value getter.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface ISByteSdoObject
    {
        Task<sbyte> ReadAsync();

        sbyte Value { get; }

        Task WriteAsync(sbyte value);
    }
}
