/*
 * Disables error reporting for a setting when alias support is off; the flag is read once at
 * construction and never updates.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class DisableErrorWhenAliasNotSupported : PropertyChangedBase, IDisableErrorInfo {


        public DisableErrorWhenAliasNotSupported(IConfigToolSettings configToolSettings) {
            DisableError = !configToolSettings.IsAliasSupportEnabledProcessCache;
        }

        public bool DisableError { get;  }
    }
}
