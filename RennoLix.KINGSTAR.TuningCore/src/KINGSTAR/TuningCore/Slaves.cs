/*
 * Holds the project's axes and IO modules and the one currently selected. Both lists are exposed
 * read-only, and only the ISlavesInternalAccess members hand out the mutable collections that the
 * adder, remover and resetter change. The SelectedSlave setter and the selected module's
 * PropertyChanged handler raise notifications for a family of derived Is…Selected flags, which are
 * computed on each read from the selection's type, offline state, slave state and control mode.
 * The Get… methods project the lists into models and configs lazily.
 */
using RennoLix.KINGSTAR.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using log4net;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class Slaves : PropertyChangedBase, ISlaves, ISlaveConfigs, ISlavesSelection, ISlavesInternalAccess
    {
        #region Private fields
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Changed only through AxesInternal; observers such as SlaveLists receive its change
        /// events through the Axes wrapper.
        /// </summary>
        private readonly ObservableCollection<AxisCamp> _axes = new ObservableCollection<AxisCamp>();
        private readonly ObservableCollection<IoCamp> _ioModules = new ObservableCollection<IoCamp>();
        private IModuleCamp _selectedSlave;
        #endregion

        public Slaves()
        {
            Axes = new ReadOnlyObservableCollection<AxisCamp>(_axes);
            IoModules = new ReadOnlyObservableCollection<IoCamp>(_ioModules);
        }

        /// <summary>
        /// Implemented explicitly, so the mutable list is reachable only through an
        /// ISlavesInternalAccess reference.
        /// </summary>
        ObservableCollection<AxisCamp> ISlavesInternalAccess.AxesInternal => _axes;

        ObservableCollection<IoCamp> ISlavesInternalAccess.IoModulesInternal => _ioModules;

        // Motor List on Slaves View
        // Note that this list's internal order might differ from the physical order, where it's safe to add, remove axes in this list
        public ReadOnlyObservableCollection<AxisCamp> Axes { get; }

        public ReadOnlyObservableCollection<IoCamp> IoModules { get; }

        public ReadOnlyObservableCollection<AxisVM> AxisSlaves { get; }
        public ReadOnlyObservableCollection<IoVM> IoSlaves { get; }

        /// <summary>
        /// Looks up by Index, not by position: returns null when no axis has that Index and throws
        /// if two do.
        /// </summary>
        public AxisCamp GetAxis(int index)
        {
            return Axes.SingleOrDefault(a => a.Index == index);
        }

        /// <summary>
        /// Same lookup rule as GetAxis, applied to IO modules.
        /// </summary>
        public IoCamp GetIO(int index)
        {
            return IoModules.SingleOrDefault(a => a.Index == index);
        }

        public IModuleCamp SelectedSlave
        {
            get => _selectedSlave;
            set
            {
                // Returning early on an equal value also keeps the handler from being attached
                // twice to the same module.
                if (Equals(_selectedSlave, value)) return;
                // The old module is unhooked before the field changes, so its later property
                // changes no longer refresh these flags.
                if (_selectedSlave != null)
                {
                    _selectedSlave.Module.PropertyChanged -= SelectedModule_PropertyChanged;
                }
                _selectedSlave = value;
                // Every flag below reads _selectedSlave, so all of them are raised here; a new
                // selection flag must be added to this list to stay current in bindings.
                RaisePropertyChanged(nameof(SelectedAxis));
                RaisePropertyChanged(nameof(IsAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOfflineAxisSelected));
                RaisePropertyChanged(nameof(IsOfflineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOpAxisOrIoSelected));
                RaisePropertyChanged(nameof(IsMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOpMotionAxisSelected));
                RaisePropertyChanged(nameof(SelectedIO));
                RaisePropertyChanged(nameof(IsIoSelected));
                RaisePropertyChanged(nameof(IsOnlineIoSelected));
                RaisePropertyChanged(nameof(IsOfflineIoSelected));
                RaisePropertyChanged(nameof(IsSlaveSelected));
                RaisePropertyChanged(nameof(IsOnlineSlaveSelected));
                RaisePropertyChanged(nameof(IsOfflineSlaveSelected));
                RaisePropertyChanged(nameof(IsOpSlaveSelected));
                RaisePropertyChanged(nameof(IsSafeOpPreOpOpSlaveSelected));
                RaisePropertyChanged(nameof(SelectedSlave));
                // Subscribing happens after the notifications; a null selection leaves nothing
                // attached.
                if (_selectedSlave != null)
                {
                    _selectedSlave.Module.PropertyChanged += SelectedModule_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Selected Slave's property change event watcher. Raises dependent properties' change events.
        /// </summary>
        private void SelectedModule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names are compared as strings, so they must equal the names the module raises; each
            // block re-raises only the flags that depend on that property.
            if (e.PropertyName == "IsOffline")
            {
                RaisePropertyChanged(nameof(IsOfflineAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOfflineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineIoSelected));
                RaisePropertyChanged(nameof(IsOfflineIoSelected));
                RaisePropertyChanged(nameof(IsOnlineSlaveSelected));
                RaisePropertyChanged(nameof(IsOfflineSlaveSelected));
            }
            if (e.PropertyName == "SlaveState")
            {
                RaisePropertyChanged(nameof(IsOpMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOpSlaveSelected));
                RaisePropertyChanged(nameof(IsSafeOpPreOpOpSlaveSelected));
                RaisePropertyChanged(nameof(IsOpAxisOrIoSelected));
            }
            if (e.PropertyName == "ControlMode")
            {
                RaisePropertyChanged(nameof(IsMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOfflineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOpMotionAxisSelected));
            }
        }

        #region ISlavesSelection implementation

        /// <summary>
        /// `as` gives null when the selection is an IoCamp or is empty, and the flags below rely on
        /// that.
        /// </summary>
        public AxisCamp SelectedAxis => SelectedSlave as AxisCamp;

        public IoCamp SelectedIO => SelectedSlave as IoCamp;

        public bool IsAxisSelected => SelectedAxis != null;

        public bool IsIoSelected => SelectedIO != null;

        public bool IsSlaveSelected => SelectedSlave != null;

        public bool IsOnlineAxisSelected => IsAxisSelected && !SelectedSlave.Module.IsOffline;

        public bool IsOfflineAxisSelected => IsAxisSelected && SelectedSlave.Module.IsOffline;

        /// <summary>
        /// Any selected IO counts whatever its state, while an axis counts only when its module
        /// reports IsOp.
        /// </summary>
        public bool IsOpAxisOrIoSelected => (IsAxisSelected && SelectedSlave.Module.IsOp) || IsIoSelected;

        /// <summary>
        /// The default McControlMode value counts as manual control: an axis in that mode is not a
        /// motion axis, and the Manual flags below test for that value.
        /// </summary>
        public bool IsMotionAxisSelected => IsAxisSelected && SelectedAxis.Axis.ControlMode != default(McControlMode);

        public bool IsOnlineMotionAxisSelected => IsOnlineAxisSelected && SelectedAxis.Axis.ControlMode != default(McControlMode);

        public bool IsOnlineManualAxisSelected => IsOnlineAxisSelected && SelectedAxis.Axis.ControlMode == default(McControlMode);

        public bool IsOfflineManualAxisSelected => IsOfflineAxisSelected && SelectedAxis.Axis.ControlMode == default(McControlMode);

        public bool IsOpMotionAxisSelected => IsMotionAxisSelected && SelectedAxis.Axis.IsOp;

        public bool IsOnlineIoSelected => IsIoSelected && !SelectedSlave.Module.IsOffline;

        public bool IsOfflineIoSelected => IsIoSelected && SelectedSlave.Module.IsOffline;

        public bool IsOnlineSlaveSelected => IsSlaveSelected && !SelectedSlave.Module.IsOffline;

        public bool IsOfflineSlaveSelected => IsSlaveSelected && SelectedSlave.Module.IsOffline;

        public bool IsOpSlaveSelected => IsSlaveSelected && SelectedSlave.Module.IsOp;

        public bool IsSafeOpPreOpOpSlaveSelected => IsSlaveSelected && SelectedSlave.Module.IsPreOpSafeOpOp;

        #endregion

        /// <summary>
        /// These projections are lazy, so each enumeration reads the current lists and reflects
        /// later adds and removes.
        /// </summary>
        public IEnumerable<IAxisModel> GetAxisModels()
        {
            return Axes.Select(a => a.Axis);
        }

        public IEnumerable<IIoModel> GetIoModels()
        {
            return IoModules.Select(a => a.IO);
        }

        public IEnumerable<IAxisModel> GetOnlineAxes()
        {
            return GetAxisModels().Where(a => a.IsOnline);
        }

        public IEnumerable<IIoModel> GetOnlineIoModules()
        {
            return GetIoModels().Where(a => a.IsOnline);
        }

        public IEnumerable<IAxisConfig> GetAxisConfigs()
        {
            return Axes.Select(a => a.AxisConfig);
        }

        public IEnumerable<IIoConfig> GetIoConfigs()
        {
            return IoModules.Select(a => a.IoConfig);
        }

        public IEnumerable<IModuleConfig> GetModuleConfigs()
        {
            // Union drops duplicates by equality and keeps axis configs ahead of IO configs.
            return GetAxisConfigs().Cast<IModuleConfig>().Union(GetIoConfigs());
        }
    }
}
