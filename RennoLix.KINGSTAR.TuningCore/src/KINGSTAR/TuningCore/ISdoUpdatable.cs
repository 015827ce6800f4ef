/*
 * Item addressed by an SDO object index and subindex whose current value can be refreshed
 * asynchronously from a module, marked as read-failed, and shown as display text.
 */
using RennoLix.KINGSTAR.Base.Class;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISdoUpdatable
    {
        ushort ObjectIndex { get; }
        byte SubIndex { get; }

        Task<SdoReadResult> UpdateCurrentValue(IModule module);
        void SetCurrentValueToReadFailed();
        string CurrentValueDisplayText { get; }
    }
}
