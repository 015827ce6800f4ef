/*
 * Starts detecting subsystem config changes and raises ConfigChanged when settings change.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISubsystemConfigChangeDetector
    {
        void StartDetecting();
        event SettingConfigChangedEventHandler ConfigChanged;
    }
}
