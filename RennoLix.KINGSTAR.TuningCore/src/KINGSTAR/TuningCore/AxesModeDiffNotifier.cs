/*
 * Keeps one flag telling whether any axis configuration reports IsConfigMotionButActualManual. The
 * constructor computes the flag once and subscribes to PropertyChanged on every axis config. It
 * subscribes again whenever the axes collection changes. After that, only a change to that one
 * property makes the flag be recomputed over all axes.
 */
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxesModeDiffNotifier
    {
        private readonly IModules _modules;

        public AxesModeDiffNotifier(IModules modules)
        {
            _modules = modules;
            updateDiffProp();
            watchAxes();
            ((System.Collections.Specialized.INotifyCollectionChanged)_modules.Axes).CollectionChanged += (s, e) =>
            {
                // A collection change only refreshes the subscriptions, so configs of newly added
                // axes are watched too.
                watchAxes();
            };
        }

        public bool IsAnyAxisConfigMotionButActualManual { get; set; }

        private void watchAxes()
        {
            var axes = _modules.Axes.Select(a => a.AxisConfig);
            foreach (var axis in axes)
            {
                // Removing before adding means an already watched config keeps a single handler
                // however often the collection changes.
                axis.PropertyChanged -= AxisConfig_PropertyChanged;
                axis.PropertyChanged += AxisConfig_PropertyChanged; 
            }
        }

        private void AxisConfig_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAxisConfig.IsConfigMotionButActualManual))
            {
                updateDiffProp();
            }
        }

        private void updateDiffProp()
        {
            IsAnyAxisConfigMotionButActualManual = _modules.Axes.Select(a => a.AxisConfig)
                .Any(a => a.IsConfigMotionButActualManual);
        }
    }
}
