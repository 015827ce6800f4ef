using RennoLix.KINGSTAR.Base.Class;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleModel : IModule, INotifyPropertyChanged, IEtherCatState, IOnlineInfo
    {
        /// <summary>
        /// Used in error handling, including IoVar ReadInput, ReadOutput and WriteOutput.
        /// </summary>
        int SlaveId { get; } // 에러 처리에서 사용. 예외 IoVar->ReadInput(), ReadOutput(), WriteOutput()에서 사용.
    }
}
