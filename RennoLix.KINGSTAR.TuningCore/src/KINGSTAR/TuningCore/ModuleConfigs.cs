/*
 * Base for config collections that expose one ModuleConfigChanged event; re-raised args keep the
 * originating config while the sender becomes this collection.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore {
    public class ModuleConfigs {
        #region Implement ModuleConfigChangedEvent
        public event ModuleConfigChangedEventHandler ModuleConfigChanged;
        protected void RaiseConfigChanged(ModuleConfigChangedEventArgs arg) {
            if (ModuleConfigChanged == null) return;
            ModuleConfigChanged(this, arg);
        }

        #endregion

    }
}
