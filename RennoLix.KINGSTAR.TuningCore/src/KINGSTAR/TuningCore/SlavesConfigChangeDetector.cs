/*
 * Merges axis and IO module change notifications into typed events plus one SlavesConfigChanged
 * summary event. StartDetecting runs only once; it hooks the Axes and IoModules collections of the
 * modules object and the ModuleConfigChanged events of the axis and IO config objects. A single
 * add or remove maps to AxisAdded/AxisRemoved or IoAdded/IoRemoved, carrying the AxisCamp or
 * IoCamp item. Any other collection action maps to AxesReset or IoModulesReset. Config changes are
 * forwarded unchanged as AxisModified or IoModified. Every path raises SlavesConfigChanged after
 * its specific event.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Specialized;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SlavesConfigChangeDetector : ISlavesConfigChangeDetector
    {
        private readonly IModules _modules;
        private readonly AxisConfigs _axisConfigs;
        private readonly IoConfigs _ioConfigs;
        /// <summary>
        /// Set by the first StartDetecting call, so repeated calls add no duplicate handlers.
        /// </summary>
        private bool _isStarted;

        public event EventHandler<ModuleConfigChangedEventArgs> AxisModified;
        public event EventHandler<AxisAddedEventArgs> AxisAdded;
        public event EventHandler<AxisRemovedEventArgs> AxisRemoved;
        public event EventHandler<ModuleConfigChangedEventArgs> IoModified;
        public event EventHandler<IoAddedEventArgs> IoAdded;
        public event EventHandler<IoRemovedEventArgs> IoRemoved;
        public event EventHandler AxesReset;
        public event EventHandler IoModulesReset;
        /// <summary>
        /// Raised after every axis or IO event, giving listeners one notification for any slave
        /// configuration change.
        /// </summary>
        public event EventHandler SlavesConfigChanged;

        public SlavesConfigChangeDetector(IModules modules, AxisConfigs axisConfigs, IoConfigs ioConfigs)
        {
            _modules = modules;
            _axisConfigs = axisConfigs;
            _ioConfigs = ioConfigs;
        }

        public void StartDetecting()
        {
            if (_isStarted)
                return;
            _isStarted = true;

            ((System.Collections.Specialized.INotifyCollectionChanged)_modules.Axes).CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    axisAdded(e);
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    axisRemoved(e);
                }
                else
                {
                    // Reset, Replace and Move all end here, with no item details passed on.
                    RaiseAxesReset();
                    RaiseSlavesConfigChanged();
                }
            };

            ((System.Collections.Specialized.INotifyCollectionChanged)_modules.IoModules).CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    ioAdded(e);
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    ioRemoved(e);
                }
                else
                {
                    // Same fallback as for axes: any action other than a single Add or Remove is
                    // reported as a reset of the IO modules.
                    RaiseIoModulesReset();
                    RaiseSlavesConfigChanged();
                }
            };

            // Every ModuleConfigChanged from the axis configs is forwarded, with no filtering on
            // what changed.
            _axisConfigs.ModuleConfigChanged += (s, e) =>
            {
                axisModified(e);
            };

            _ioConfigs.ModuleConfigChanged += (s, e) =>
            {
                ioModified(e);
            };
        }

        private void axisModified(ModuleConfigChangedEventArgs e)
        {
            RaiseAxisModified(e);
            RaiseSlavesConfigChanged();
        }
        private void ioModified(ModuleConfigChangedEventArgs e)
        {
            RaiseIoModified(e);
            RaiseSlavesConfigChanged();
        }

        private void axisAdded(NotifyCollectionChangedEventArgs e)
        {
            // Only one item per notification is expected; any other count calls
            // KDebugger.ThrowExceptionIfDebugOrUnitTest, and if that returns, only the first item
            // is reported.
            if (e.NewItems.Count != 1)
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            // Items in Axes must be AxisCamp instances, otherwise this cast throws
            // InvalidCastException.
            var axis = (AxisCamp)e.NewItems[0];
            RaiseAxisAdded(axis);
            RaiseSlavesConfigChanged();
        }
        private void axisRemoved(NotifyCollectionChangedEventArgs e)
        {
            // Same single-item rule for removals; only OldItems[0] reaches AxisRemoved.
            if (e.OldItems.Count != 1)
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            var axis = (AxisCamp)e.OldItems[0];
            RaiseAxisRemoved(axis);
            RaiseSlavesConfigChanged();
        }
        private void ioAdded(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems.Count != 1)
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            // Items in IoModules must be IoCamp instances for this cast to succeed.
            var io = (IoCamp)e.NewItems[0];
            RaiseIoAdded(io);
            RaiseSlavesConfigChanged();
        }
        private void ioRemoved(NotifyCollectionChangedEventArgs e)
        {
            // A multi-item removal reports just its first IO module.
            if (e.OldItems.Count != 1)
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            var io = (IoCamp)e.OldItems[0];
            RaiseIoRemoved(io);
            RaiseSlavesConfigChanged();
        }

        private void RaiseAxisAdded(AxisCamp newAxis)
        {
            AxisAdded?.Invoke(this, new AxisAddedEventArgs(newAxis));
        }
        private void RaiseAxisRemoved(AxisCamp oldAxis)
        {
            AxisRemoved?.Invoke(this, new AxisRemovedEventArgs(oldAxis));
        }
        private void RaiseAxisModified(ModuleConfigChangedEventArgs e)
        {
            // Passes the original ModuleConfigChangedEventArgs object on, so listeners see the
            // source's change data unchanged.
            AxisModified?.Invoke(this, e);
        }

        private void RaiseAxesReset()
        {
            AxesReset?.Invoke(this, new EventArgs());
        }

        private void RaiseIoAdded(IoCamp newIo)
        {
            IoAdded?.Invoke(this, new IoAddedEventArgs(newIo));
        }
        private void RaiseIoRemoved(IoCamp oldIo)
        {
            IoRemoved?.Invoke(this, new IoRemovedEventArgs(oldIo));
        }

        private void RaiseIoModified(ModuleConfigChangedEventArgs e)
        {
            IoModified?.Invoke(this, e);
        }

        private void RaiseIoModulesReset()
        {
            IoModulesReset?.Invoke(this, new EventArgs());
        }

        private void RaiseSlavesConfigChanged()
        {
            SlavesConfigChanged?.Invoke(this, new EventArgs());
        }
    }


    /// <summary>
    /// Carries the AxisCamp added to the Axes collection.
    /// </summary>
    public class AxisAddedEventArgs
    {
        public AxisAddedEventArgs(AxisCamp newAxis)
        {
            NewAxis = newAxis;
        }


        public AxisCamp NewAxis { get; }
    }

    /// <summary>
    /// Carries the AxisCamp removed from the Axes collection.
    /// </summary>
    public class AxisRemovedEventArgs
    {
        public AxisRemovedEventArgs(AxisCamp oldAxis)
        {
            OldAxis = oldAxis;
        }


        public AxisCamp OldAxis { get; }
    }

    /// <summary>
    /// Carries the IoCamp added to the IoModules collection.
    /// </summary>
    public class IoAddedEventArgs
    {

        public IoAddedEventArgs(IoCamp newIo)
        {
            NewIo = newIo;
        }


        public IoCamp NewIo { get; }
    }

    /// <summary>
    /// Carries the IoCamp removed from the IoModules collection.
    /// </summary>
    public class IoRemovedEventArgs
    {

        public IoRemovedEventArgs(IoCamp oldIo)
        {
            OldIo = oldIo;
        }


        public IoCamp OldIo { get; }
    }
}
