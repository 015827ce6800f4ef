using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    /// <summary>
    /// <para>傳入一個 IOnlineInfo</para>
    /// <para>因為當 OnlineInfo.IsOffline == true 時，Setting 的 actualValue == configValue</para>
    /// <para>所以無法分出 setting.IsDiff</para>
    /// <para>當 DisableDiff 是 true 時，setting.IsDiff 固定為 false</para>
    /// </summary>
    public class DisableDiffWhenOffline : PropertyChangedBase, IDisableDiffInfo
    {
        /// <summary>
        /// Diffs are disabled while offline, because actual values then mirror config values and
        /// any comparison would be meaningless.
        /// </summary>
        private IOnlineInfo _onlineInfo;
        
        public DisableDiffWhenOffline(IOnlineInfo onlineInfo)
        {
            _onlineInfo = onlineInfo;
            _onlineInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IOnlineInfo.IsOffline))
                {
                    RaisePropertyChanged(nameof(DisableDiff));
                }
            };
        }

        /// <summary>
        /// This is read live, so each read follows the current online state; the handler above only
        /// raises change notification.
        /// </summary>
        public bool DisableDiff => _onlineInfo.IsOffline;
    }
    
    /// <summary>
    /// 不忽略雙方狀態是否一致的檢查
    /// </summary>
    public class EnableDiff : PropertyChangedBase, IDisableDiffInfo
    {
        /// <summary>
        /// The value is a constant, so it never raises PropertyChanged.
        /// </summary>
        public bool DisableDiff => false;
    }
    
    /// <summary>
    /// （用在 Edit Subsystem Dialog)
    /// 忽略所有雙方狀態是否一致的檢查
    /// </summary>
    public class DisableDiffAlways : PropertyChangedBase, IDisableDiffInfo
    {
        /// <summary>
        /// The value is a constant true, so every setting that uses it reports IsDiff as false.
        /// </summary>
        public bool DisableDiff => true;
    }
}
