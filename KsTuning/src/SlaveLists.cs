/*
 * Keeps index-sorted copies of the axis and GalvoDor lists of the slaves, exposed read-only and
 * also combined into one bindable collection. Collection change handlers mirror additions,
 * removals and resets from the source lists. A messenger registration re-sorts both copies
 * whenever a module's index config value changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using RennoLix.KINGSTAR.Class;
using GalaSoft.MvvmLight.Messaging;

namespace KsTuning
{
    /// <summary>
    /// 依据Slaves列表，创建AxisCamps和IOCamps按Index排序后的列表
    /// </summary>
    public class SlaveLists : ISlaveLists
    {
        #region private
        private ISlaves _slaves;
        private ObservableCollection<AxisCamp> _orderedAxes = new ObservableCollection<AxisCamp>();
        private ObservableCollection<IoCamp> _orderedGalvoDor = new ObservableCollection<IoCamp>();
        private CompositeCollection _moduleVmBindingList;
        #endregion private

        public SlaveLists(ISlaves slaves)
        {
            _slaves = slaves;
            // The read-only wrappers are made once over the private lists, so consumers see every
            // later change but cannot edit the lists.
            OrderedAxes = new ReadOnlyObservableCollection<AxisCamp>(_orderedAxes);
            OrderedGalvoDor = new ReadOnlyObservableCollection<IoCamp>(_orderedGalvoDor);

            _slaves.Axes.CollectionChanged += Axes_CollectionChanged;
            _slaves.GalvoDor.CollectionChanged += GalvoDor_CollectionChanged;

            // The selected slave is read before sorting and written back afterwards, so reordering
            // leaves the same module selected.
            Messenger.Default.Register<ModuleConfigIndexChanged>(this, arg =>
            {
                var selectedModule = _slaves.SelectedSlave;

                _orderedAxes.SortInnerItems(d => d.Index);
                _orderedGalvoDor.SortInnerItems(d => d.Index);

                _slaves.SelectedSlave = selectedModule;
            });
        }

        private void Axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New items are appended and the whole list is re-sorted by Index; for
                    // example, adding index 2 to a list holding 1 and 3 ends as 1, 2, 3.
                    foreach (AxisCamp camp in e.NewItems)
                    {
                        _orderedAxes.Add(camp);
                    }
                    _orderedAxes.SortInnerItems(d => d.Index);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Removal finds the copy by Index, not by reference; SingleOrDefault throws if
                    // two items share that index, and an index that is not present is skipped.
                    foreach (var item in e.OldItems)
                    {
                        var found = _orderedAxes.SingleOrDefault(d => d.Index == ((AxisCamp)item).Index);
                        if (null != found) _orderedAxes.Remove(found);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset empties the copy; items still in the source after a reset are not
                    // re-added here.
                    _orderedAxes.Clear();
                    break;

                // Move and Replace actions are not mirrored and throw.
                default:
                    throw new NotSupportedException();
            }
        }

        private void GalvoDor_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (IoCamp camp in e.NewItems)
                    {
                        _orderedGalvoDor.Add(camp);
                    }
                    _orderedGalvoDor.SortInnerItems(d => d.Index);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Same rules as for axes: removal matches by Index, and an absent index is
                    // skipped.
                    foreach (var item in e.OldItems)
                    {
                        var found = _orderedGalvoDor.SingleOrDefault(d => d.Index == ((IoCamp)item).Index);
                        if (null != found) _orderedGalvoDor.Remove(found);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    _orderedGalvoDor.Clear();
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        public ReadOnlyObservableCollection<AxisCamp> OrderedAxes { get; private set; }

        public ReadOnlyObservableCollection<IoCamp> OrderedGalvoDor { get; private set; }

        public INotifyCollectionChanged ModuleVmBindingList
        {
            get
            {
                // Built once on first read, with axes placed before IO modules; because the
                // containers hold the live read-only lists, later changes flow through without a
                // rebuild.
                if(null == _moduleVmBindingList)
                {
                    _moduleVmBindingList = new CompositeCollection();
                    var axisContainer = new CollectionContainer {Collection = OrderedAxes};
                    var ioContainer = new CollectionContainer {Collection = OrderedGalvoDor};
                    _moduleVmBindingList.Add(axisContainer);
                    _moduleVmBindingList.Add(ioContainer);
                }
                return _moduleVmBindingList;
            }
        }
    }
}
