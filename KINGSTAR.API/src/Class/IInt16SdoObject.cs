/*
 * Int16 SDO accessor pairing async read and write with a Value getter.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface IInt16SdoObject
    {
        Task<short> ReadAsync();

        short Value { get; }

        Task WriteAsync(short value);
    }
}
