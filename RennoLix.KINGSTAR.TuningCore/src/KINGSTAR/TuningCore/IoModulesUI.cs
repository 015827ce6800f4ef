/*
 * UI node whose watched children are the IoUI of every I/O module, rebuilt after any change to the
 * module collection.
 */
using System.Collections.Specialized;
using System.Linq;
namespace RennoLix.KINGSTAR.TuningCore
{
    public class IoModulesUI : UiNode
    {
        private readonly IModules _modules;

        public IoModulesUI(IModules modules) : base(null)
        {
            this._modules = modules;

            // Runs once now and again on each collection change, re-reading the whole list each
            // time rather than using the change arguments.
            watchIoModules();
            ((System.Collections.Specialized.INotifyCollectionChanged)this._modules.IoModules).CollectionChanged +=
                (object s, NotifyCollectionChangedEventArgs e) =>
                { watchIoModules(); };
        }
        private void watchIoModules()
        {
            var ioModules = this._modules.IoModules.Select(a => a.IoUI)
                .ToArray();
            this.WatchChildren(ioModules);
        }
    }
}
