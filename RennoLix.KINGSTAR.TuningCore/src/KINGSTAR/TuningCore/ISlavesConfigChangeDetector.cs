/*
 * Once started, detects slave configuration changes and raises events when axes or IO modules are
 * modified, added, removed or reset. A general SlavesConfigChanged event covers any change. The
 * reset events carry plain EventArgs, while the others carry typed arguments.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISlavesConfigChangeDetector
    {
        void StartDetecting();

        event EventHandler<ModuleConfigChangedEventArgs> AxisModified;
        event EventHandler<AxisAddedEventArgs> AxisAdded;
        event EventHandler<AxisRemovedEventArgs> AxisRemoved;
        event EventHandler AxesReset;

        event EventHandler<ModuleConfigChangedEventArgs> IoModified;
        event EventHandler<IoAddedEventArgs> IoAdded;
        event EventHandler<IoRemovedEventArgs> IoRemoved;
        event EventHandler IoModulesReset;

        event EventHandler SlavesConfigChanged;
    }
}
