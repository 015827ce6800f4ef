/*
 * Holds the sort-by-alias choice for device lists and exposes whether devices are actually shown
 * by alias, which also requires alias support to be enabled in the tool settings.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class DevicesDisplay : PropertyChangedBase, IDevicesDisplay
    {
        private readonly IConfigToolSettings _configToolSettings;
        private bool _sortByAlias;

        public DevicesDisplay(IConfigToolSettings configToolSettings)
        {
            _configToolSettings = configToolSettings;
        }

        public bool IsSortByAlias
        {
            get { return _sortByAlias; }
            set
            {
                if (_sortByAlias == value) return;
                _sortByAlias = value;
                // ShowDevicesByAlias is derived from this flag, so both notifications are raised;
                // setting the same value raises none.
                RaisePropertyChanged(nameof(ShowDevicesByAlias));
                RaisePropertyChanged(nameof(IsSortByAlias));
            }
        }

        public bool ShowDevicesByAlias => _configToolSettings.IsAliasSupportEnabledProcessCache ? IsSortByAlias : false;
    }
}
