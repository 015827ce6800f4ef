/*
 * Keeps two copies, one of axes and one of IO modules, that mirror the collections of an ISlaves
 * object and stay sorted by each item's Index. The constructor copies the current items and then
 * subscribes to the source collections' change events, so later adds, removes and clears are
 * replayed onto the copies by the two handlers. A ModuleConfigIndexChanged message re-sorts both
 * copies when indices change. Callers see only read-only wrappers, and ModuleVmBindingList joins
 * both copies into one composite list for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using log4net;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Elements in slave lists <see cref="OrderedAxes"/> and <see cref="OrderedIoModules"/> are ordered by their slave index. This class makes
    /// sure that any change from the collections inside <see cref="Slaves"/> would be synchronized with the ordered lists.
    /// </summary>
    public class SlaveLists : ISlaveLists
    {
        private readonly ISlaves _slaves;
        /// <summary>
        /// Mutable backing list that only this class changes; callers get the read-only OrderedAxes
        /// wrapper over it.
        /// </summary>
        private readonly ObservableCollection<AxisCamp> _orderedAxes = new ObservableCollection<AxisCamp>();
        private readonly ObservableCollection<IoCamp> _orderedIoModules = new ObservableCollection<IoCamp>();

        /// <summary>
        /// Stays null until ModuleVmBindingList is first read.
        /// </summary>
        private CompositeCollection _moduleVmBindingList;

        public SlaveLists(ISlaves slaves)
        {
            _slaves = slaves;
            OrderedAxes = new ReadOnlyObservableCollection<AxisCamp>(_orderedAxes);
            OrderedIoModules = new ReadOnlyObservableCollection<IoCamp>(_orderedIoModules);

            // The initial copy keeps source order and is not sorted here; sorting happens only on
            // later adds or on an index-change message.
            foreach (var axis in slaves.Axes)
            {
                _orderedAxes.Add(axis);
            }
            foreach (var io in slaves.IoModules)
            {
                _orderedIoModules.Add(io);
            }

            ((INotifyCollectionChanged)slaves.Axes).CollectionChanged += Axes_CollectionChanged;
            ((INotifyCollectionChanged)slaves.IoModules).CollectionChanged += IoModules_CollectionChanged;

            // update internal lists when module indices change
            Messenger.Default.Register<ModuleConfigIndexChanged>(this, arg =>
            {
                // The selection is saved before sorting and written back afterward, so a selection
                // change caused while the lists are reordered is undone; if the sort leaves it
                // alone, the setter's equality check makes the write-back do nothing.
                var selectedSlave = _slaves.SelectedSlave;
                _orderedAxes.SortInnerItems(a => a.Index);
                _orderedIoModules.SortInnerItems(a => a.Index);
                _slaves.SelectedSlave = selectedSlave;
            });
        }

        private void Axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // New items are appended first and the whole list is sorted once afterward, even
                // when several items arrive together.
                case NotifyCollectionChangedAction.Add:
                    foreach (AxisCamp axis in e.NewItems)
                    {
                        _orderedAxes.Add(axis);
                    }
                    _orderedAxes.SortInnerItems(a => a.Index);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removed items are matched by Index rather than by reference; an Index with
                    // no match is skipped, and two entries sharing one make SingleOrDefault throw.
                    foreach (var item in e.OldItems)
                    {
                        var nodeToRemove = _orderedAxes.SingleOrDefault(a => a.Index == ((AxisCamp)item).Index);
                        if (nodeToRemove != null)
                        {
                            _orderedAxes.Remove(nodeToRemove);
                        }
                    }
                    break;
                // Reset comes from the source being cleared, so the copy is only cleared; nothing
                // is read back from the source.
                case NotifyCollectionChangedAction.Reset:
                    _orderedAxes.Clear();
                    break;
                // Replace and Move are not mirrored and throw, so the source collections may only
                // be added to, removed from or cleared.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Same mirroring rules as the axis handler, applied to IO modules.
        /// </summary>
        private void IoModules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (IoCamp io in e.NewItems)
                    {
                        _orderedIoModules.Add(io);
                    }
                    _orderedIoModules.SortInnerItems(a => a.Index);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        // A duplicated Index among IoModules makes SingleOrDefault throw here.
                        var nodeToRemove = _orderedIoModules.SingleOrDefault(a => a.Index == ((IoCamp)item).Index);
                        if (nodeToRemove != null)
                        {
                            _orderedIoModules.Remove(nodeToRemove);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    _orderedIoModules.Clear();
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public ReadOnlyObservableCollection<AxisCamp> OrderedAxes { get; }
        public ReadOnlyObservableCollection<IoCamp> OrderedIoModules { get; }
        public INotifyCollectionChanged ModuleVmBindingList
        {
            get
            {
                // Built lazily on first read and then reused, so all bindings share one composite
                // list with axes first and IoModules after.
                if (_moduleVmBindingList == null)
                {
                    _moduleVmBindingList = new CompositeCollection();
                    // Each CollectionContainer forwards change notifications from its wrapped
                    // list, so the composite follows the ordered lists as they change.
                    var containerForAxes = new CollectionContainer { Collection = OrderedAxes };
                    var containerForIoModules = new CollectionContainer { Collection = OrderedIoModules };
                    _moduleVmBindingList.Add(containerForAxes);
                    _moduleVmBindingList.Add(containerForIoModules);
                }
                return _moduleVmBindingList;
            }
        }
    }
}
