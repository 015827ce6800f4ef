using System.Collections.Specialized;
using System.Linq;
namespace RennoLix.KINGSTAR.TuningCore
{
    public class GalvoDorUI : UiNode
    {
        private readonly IModules _modules;

        public GalvoDorUI(IModules modules) : base(null)
        {
            this._modules = modules;

            // Children are rebuilt from the whole collection on every change instead of patched
            // per item.
            watchGalvoDor();
            ((System.Collections.Specialized.INotifyCollectionChanged)this._modules.IoModules).CollectionChanged +=
                (object s, NotifyCollectionChangedEventArgs e) =>
                { watchGalvoDor(); };
        }
        private void watchGalvoDor()
        {
            var galvoDor = this._modules.IoModules.Select(a => a.IoUI)
                .ToArray();
            this.WatchChildren(galvoDor);
        }
    }
}
