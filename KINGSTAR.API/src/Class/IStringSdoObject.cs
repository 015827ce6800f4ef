/*
 * String SDO accessor pairing async read and write with a Value getter.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface IStringSdoObject
    {
        Task<string> ReadAsync();

        string Value { get; }

        Task WriteAsync(string value);
    }
}
