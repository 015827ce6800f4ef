/*
 * Holds three IDisableDiffInfo implementations that derive whether diff display is off from
 * another object's state. Each re-raises PropertyChanged for DisableDiff when a watched source
 * property changes, so bindings read the value again. The first depends on offline state, and the
 * second on an axis being offline or in manual/not-set mode. A subclass of the first also keeps
 * diff disabled whenever alias support is off in the settings cache.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class DisableDiffWhenOffline : PropertyChangedBase, IDisableDiffInfo
    {
        private readonly IOnlineInfo _onlineInfo;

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

        public virtual bool DisableDiff => _onlineInfo.IsOffline;
    }

    public class DisableDiffWhenOfflineOrManual : PropertyChangedBase, IDisableDiffInfo
    {
        private readonly IAxisModel _axis;

        public DisableDiffWhenOfflineOrManual(IAxisModel axis)
        {
            _axis = axis;

            _axis.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IAxisModel.IsOffline) ||
                    e.PropertyName == nameof(IAxisModel.IsInManualOrNotSetMode))
                {
                    RaisePropertyChanged(nameof(DisableDiff));
                }
            };
        }

        /// <summary>
        /// Either condition alone disables diff; for example, an online axis in manual mode still
        /// gets true.
        /// </summary>
        public bool DisableDiff => _axis.IsOffline || _axis.IsInManualOrNotSetMode;
    }

    public class DisableDiffWhenOfflineOrAliasNotSupported : DisableDiffWhenOffline
    {
        private readonly IConfigToolSettings _configToolSettings;

        public DisableDiffWhenOfflineOrAliasNotSupported(IOnlineInfo onlineInfo, IConfigToolSettings configToolSettings)
            :base(onlineInfo)
        {
            _configToolSettings = configToolSettings;
        }

        public override bool DisableDiff
        {
            get
            {
                // Alias support being off wins over online state, so diff stays disabled even when
                // online; changes to this setting raise no notification, because the base class
                // forwards only IsOffline changes.
                if (!_configToolSettings.IsAliasSupportEnabledProcessCache) { return true; }
                return base.DisableDiff;
            }
        }
    }
}
