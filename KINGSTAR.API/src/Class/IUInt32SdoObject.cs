using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface IUInt32SdoObject
    {
        Task<uint> ReadAsync();

        uint Value { get; }

        Task WriteAsync(uint value);
    }
}
