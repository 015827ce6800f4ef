/*
 * Int32 SDO accessor pairing async read and write with a Value getter.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface IInt32SdoObject
    {
        Task<int> ReadAsync();

        int Value { get; }

        Task WriteAsync(int value);
    }
}
