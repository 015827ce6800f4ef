using System.Linq;

namespace KsTuning
{
    /// <summary>
    /// Class to represent the GalvoDor node on the UI.
    /// </summary>
    public class GalvoDorUI : UiNode
    {
        // List of all GalvoDor
        private ISlaves _slaves;

        /// <summary>
        /// This node has no parent and its children are the UI nodes of the IO modules.
        /// </summary>
        public GalvoDorUI(ISlaves slaves)
            : base(null)
        {
            _slaves = slaves;
            watchGalvoDor();
            _slaves.GalvoDor.CollectionChanged +=
                (s, e) =>
                {
                    watchGalvoDor();
                };
        }

        private void watchGalvoDor()
        {
            var ioUIs = _slaves.GalvoDor.Select(d => d.IoUI);

            // The full IO node list is handed over again on every collection change, not just the
            // added items.
            WatchChildren(ioUIs.ToArray());
        }
    }
}
