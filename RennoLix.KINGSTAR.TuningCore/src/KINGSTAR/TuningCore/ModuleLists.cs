/*
 * Keeps sorted copies of the module lists' axes and IO modules. They are exposed as read-only
 * collections and as one composite list, axes first, then IO modules. Changes to the source
 * collections are mirrored into the copies. Both copies are re-sorted by alias or by index
 * whenever an alias or index changes or the display switches between the two keys. Batch messages
 * defer that sort: alias and index changes each keep a nesting count, and a change seen during an
 * open batch waits until the count returns to zero.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Linq;
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows.Data;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModuleLists : IModuleLists
    {
        private readonly ObservableCollection<AxisCamp> _orderedAxes = new ObservableCollection<AxisCamp>();
        private readonly ObservableCollection<IoCamp> _orderedIoModules = new ObservableCollection<IoCamp>();
        private CompositeCollection _moduleVmBindingList;
        private readonly IModules _modules;
        private readonly IDevicesDisplay _devicesDisplay;

        /// <summary>
        /// Set when an alias change arrives while an alias batch is open; cleared after the
        /// deferred sort runs.
        /// </summary>
        private bool _isAliasChangedDuringBatch;
        /// <summary>
        /// Nesting depth of open alias batches: each Start adds one and each End removes one.
        /// </summary>
        private int _batchAliasChangeCount;

        private bool _isIndexChangedDuringBatch;
        private int _batchIndexChangeCount;


        public ModuleLists(IModules modules, IDevicesDisplay devicesDisplay)
        {
            _modules = modules;
            _devicesDisplay = devicesDisplay;

            OrderedAxes = new ReadOnlyObservableCollection<AxisCamp>(_orderedAxes);
            OrderedIoModules = new ReadOnlyObservableCollection<IoCamp>(_orderedIoModules);

            // Copies the current members in source order; they stay unsorted until the first
            // change event or sort trigger.
            foreach (var vm in modules.Axes)
            {
                _orderedAxes.Add(vm);
            }
            foreach (var vm in modules.IoModules)
            {
                _orderedIoModules.Add(vm);
            }

            ((System.Collections.Specialized.INotifyCollectionChanged)_modules.Axes).CollectionChanged += Axes_CollectionChanged;
            ((System.Collections.Specialized.INotifyCollectionChanged)_modules.IoModules).CollectionChanged += IoModules_CollectionChanged;

            Messenger.Default.Register<BatchModuleConfigIndexChange>(this, arg =>
            {
                // One message may carry both Start and End, so the count rises and falls again
                // within it. Example: two nested batches take the count to 2. The first End brings
                // it to 1 with no sort, and the second brings it to 0 and sorts once if an index
                // changed meanwhile.
                if (arg.Start)
                {
                    _batchIndexChangeCount++;
                }
                if (arg.End)
                {
                    _batchIndexChangeCount--;
                    if (_batchIndexChangeCount == 0 && _isIndexChangedDuringBatch)
                    {
                        SortOrderedCollection();
                        _isIndexChangedDuringBatch = false;
                    }
                }
            });
            Messenger.Default.Register<BatchModuleConfigAliasChange>(this, arg =>
            {
                if (arg.Start)
                {
                    _batchAliasChangeCount++;
                }
                if (arg.End)
                {
                    _batchAliasChangeCount--;
                    if (_batchAliasChangeCount == 0 && _isAliasChangedDuringBatch)
                    {
                        SortOrderedCollection();
                        _isAliasChangedDuringBatch = false;
                    }
                }
            });

            // Only the alias batch count is checked here, so an alias change during an index-only
            // batch sorts at once.
            Messenger.Default.Register<ModuleConfigAliasChanged>(this, arg =>
            {
                if (_batchAliasChangeCount > 0)
                {
                    _isAliasChangedDuringBatch = true;
                }
                else
                {
                    SortOrderedCollection();
                }
            });
            Messenger.Default.Register<ModuleConfigIndexChanged>(this, arg =>
            {
                if (_batchIndexChangeCount > 0)
                {
                    _isIndexChangedDuringBatch = true;
                }
                else
                {
                    SortOrderedCollection();
                }
            });

            // Switching between alias and index display changes the sort key, so both lists are
            // re-sorted.
            _devicesDisplay.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_devicesDisplay.ShowDevicesByAlias))
                {
                    SortOrderedCollection();
                }
            };
        }

        /// <summary>
        /// Reset clears the list, and Add appends and then re-sorts the whole list. Remove matches
        /// items by Index, and Move or Replace throw NotSupportedException.
        /// </summary>
        private void Axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    _orderedAxes.Clear();
                    break;
                case NotifyCollectionChangedAction.Add:
                    foreach (AxisCamp x in e.NewItems)
                        _orderedAxes.Add(x);
                    _orderedAxes.SortInnerItems(GetOrderKey);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var i in e.OldItems)
                    {
                        // SingleOrDefault throws if two items share the removed item's index, so
                        // indices must be unique here. An unmatched index is ignored.
                        var found = _orderedAxes.SingleOrDefault(a => a.Index == ((AxisCamp)i).Index);
                        if (found != null)
                            _orderedAxes.Remove(found);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Same handling as for axes, applied to IO modules.
        /// </summary>
        private void IoModules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    _orderedIoModules.Clear();
                    break;
                case NotifyCollectionChangedAction.Add:
                    foreach (IoCamp x in e.NewItems)
                        _orderedIoModules.Add(x);
                    _orderedIoModules.SortInnerItems(GetOrderKey);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var i in e.OldItems)
                    {
                        var found = _orderedIoModules.SingleOrDefault(a => a.Index == ((IoCamp)i).Index);
                        if (found != null)
                            _orderedIoModules.Remove(found);
                    }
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
                // Built on first access and then reused. The containers wrap the read-only
                // collections, so later sorts and changes show through without rebuilding.
                if (_moduleVmBindingList == null)
                {
                    _moduleVmBindingList = new CompositeCollection();

                    var axesContainer = new CollectionContainer
                    {
                        Collection = OrderedAxes
                    };
                    var ioContainer = new CollectionContainer
                    {
                        Collection = OrderedIoModules
                    };

                    _moduleVmBindingList.Add(axesContainer);
                    _moduleVmBindingList.Add(ioContainer);
                }

                return _moduleVmBindingList;
            }
        }

        /// <summary>
        /// Example: with alias display on, modules with aliases 7 and 3 sort as 3 then 7; with it
        /// off, their indices decide.
        /// </summary>
        private int GetOrderKey(IModuleCamp module)
        {
            return _devicesDisplay.ShowDevicesByAlias
                ? module.ModuleConfig.Alias.ConfigValue
                : module.Index;
        }

        /// <summary>
        /// The selected module is read before sorting and written back afterwards, so the same
        /// module is selected after the reorder.
        /// </summary>
        private void SortOrderedCollection()
        {
            var selectedModule = _modules.SelectedModule;

            _orderedAxes.SortInnerItems(GetOrderKey);
            _orderedIoModules.SortInnerItems(GetOrderKey);

            _modules.SelectedModule = selectedModule;
        }

    }
}
