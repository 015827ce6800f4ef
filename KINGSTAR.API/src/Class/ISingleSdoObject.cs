/*
 * Float SDO accessor pairing async read and write with a Value getter.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface ISingleSdoObject
    {
        Task<float> ReadAsync();

        float Value { get; }

        Task WriteAsync(float value);
    }
}
