/*
 * Builds a UI node whose children are the UI nodes of every axis and every GalvoDor IO, and
 * rebuilds that child set whenever either slave collection changes.
 */
using System.Linq;

namespace KsTuning
{
    /// <summary>
    /// Class to represent the devices node on the UI.
    /// </summary>
    public class DevicesUI : UiNode
    {
        // List of all axes
        private ISlaves _slaves;
        public DevicesUI(ISlaves slaves)
            : base(null)
        {
            _slaves = slaves;

            watchDevices();
            _slaves.Axes.CollectionChanged +=
                (s, e) =>
                {
                    watchDevices();
                };
            _slaves.GalvoDor.CollectionChanged +=
                (s, e) =>
                {
                    watchDevices();
                };
        }

        private void watchDevices()
        {
            var axesUIs = _slaves.Axes.Select(d => (UiNode)d.AxisUI);

            var ioUIs = _slaves.GalvoDor.Select(d => (UiNode)d.IoUI);

            // Union drops any UI node that appears in both sequences, and ToArray takes a snapshot
            // of the current lists before WatchChildren is called.
            WatchChildren(axesUIs.Union(ioUIs).ToArray());
        }
    }
}
