using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Class
{
    public interface IUInt16SdoObject
    {
        Task<ushort> ReadAsync();

        ushort Value { get; }

        Task WriteAsync(ushort value);
    }
}
