using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Online state source; IModule.IsOnline serves only as an error-handling flag.
    /// </summary>
    public interface IOnlineInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// 실제 온라인 여부를 판단하는 속성.
        /// IModule.IsOnline은 IsOnline2 속성에 대한 update를 하지 않는다. 단지 에러 처리용 boolean임.
        /// </summary>
        bool IsOnline { get; }
        /// <summary>
        /// Exposed alongside IsOnline for binding.
        /// </summary>
        bool IsOffline { get; }
    }
}
