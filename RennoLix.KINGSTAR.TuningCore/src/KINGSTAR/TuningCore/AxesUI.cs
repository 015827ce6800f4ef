/*
 * Makes a root UI node watch the AxisUI of every axis.
 */
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxesUI : UiNode
    {
        private readonly IModules _modules;

        public AxesUI(IModules modules) : base(null)
        {
            _modules = modules;
            // Called once here and again on every collection change, whatever its kind, rebuilding
            // the full watched list; the cast below throws if Axes does not implement
            // INotifyCollectionChanged.
            watchAxes();
            ((System.Collections.Specialized.INotifyCollectionChanged)_modules.Axes).CollectionChanged += (s, e) =>
            {
                watchAxes();
            };
        }

        private void watchAxes()
        {
            ISettingState[] childrenList = _modules.Axes.Select(a => a.AxisUI).ToArray();
            WatchChildren(childrenList);
        }
    }
}
