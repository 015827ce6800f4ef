/*
 * Holds the axis and IO module camps behind read-only collections and tracks which single module
 * is selected. It turns that selection into boolean state flags for binding. Writers reach the
 * underlying mutable lists through the explicit IModulesInternalAccess members, and the read-only
 * wrappers reflect their changes. The selection setter moves event subscriptions from the old
 * module to the new one and raises notifications for every derived flag. Later property and config
 * events from the selected module re-raise only the flags they affect, and selection changes are
 * broadcast over the MvvmLight default messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using IAxis = RennoLix.KINGSTAR.Base.Class.IAxis;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class Modules : PropertyChangedBase, IModules, IModuleConfigs, IModulesSelection, IModulesInternalAccess
    {
        /// <summary>
        /// These are the mutable backing lists. The public Axes and IoModules properties wrap them
        /// read-only, and only the IModulesInternalAccess members hand them out.
        /// </summary>
        private readonly ObservableCollection<AxisCamp> _axes = new ObservableCollection<AxisCamp>();
        private readonly ObservableCollection<IoCamp> _ioModules = new ObservableCollection<IoCamp>();
        /// <summary>
        /// Null means nothing is selected. Every Is...Selected flag is then false, because each one
        /// starts from a check that fails on null.
        /// </summary>
        private IModuleCamp _selectedModule;
        public Modules()
        {
            Axes = new ReadOnlyObservableCollection<AxisCamp>(_axes);
            IoModules = new ReadOnlyObservableCollection<IoCamp>(_ioModules);

            // The mode mismatch flag depends on config values that this class does not watch, so
            // it is re-raised whenever the messenger delivers an AxisModeDiffChangedMessgage. The
            // registration uses this instance as the recipient.
            Messenger.Default.Register<AxisModeDiffChangedMessgage>(this, _ => RaisePropertyChanged(nameof(IsOnlineAxisModeMismatchAxisSelected)));

            // Every raise of SelectedAxis sends a SelectedAxisChangedMessage, and the
            // SelectedModule setter raises it on each real change. The message carries the new
            // axis, or null when an IO or nothing is selected.
            PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(SelectedAxis))
                        Messenger.Default.Send(new SelectedAxisChangedMessage(SelectedAxis));
                };
        }

        /// <summary>
        /// This is an explicit interface implementation, so callers must hold the object as
        /// IModulesInternalAccess to get the mutable lists.
        /// </summary>
        ObservableCollection<AxisCamp> IModulesInternalAccess.AxesInternal => _axes;
        ObservableCollection<IoCamp> IModulesInternalAccess.IoModulesInternal => _ioModules;

        public ReadOnlyObservableCollection<AxisCamp> Axes { get; }
        public ReadOnlyObservableCollection<IoCamp> IoModules { get; }
        /// <summary>
        /// IO modules come first, then axes. Union drops any item equal to one already yielded.
        /// </summary>
        public IEnumerable<IModuleCamp> AxesAndIoModules => IoModules.OfType<IModuleCamp>().Union(Axes);

        /// <summary>
        /// SingleOrDefault returns null when no module has the index and throws
        /// InvalidOperationException if two modules share it.
        /// </summary>
        public AxisCamp GetAxis(int index) => Axes.SingleOrDefault(a => a.Index == index);
        public IoCamp GetIO(int index) => IoModules.SingleOrDefault(a => a.Index == index);

        public IModuleCamp SelectedModule
        {
            get { return _selectedModule; }
            set
            {
                // Assigning the current module again is ignored, so no notifications fire and the
                // handlers are not attached twice.
                if (Equals(_selectedModule, value))
                    return;

                // The handlers are detached from the old module before it is replaced, so its
                // later events no longer raise flags for the new selection.
                if (_selectedModule != null)
                {
                    _selectedModule.Module.PropertyChanged -= SelectedModule_PropertyChanged;
                    _selectedModule.ModuleConfig.ModuleConfigChanged -= SelectedModule_ModuleConfigChanged;
                }
                _selectedModule = value;

                // For view
                RaisePropertyChanged(nameof(SelectedAxis));
                RaisePropertyChanged(nameof(IsAxisSelected));
                RaisePropertyChanged(nameof(IsNonProhibitedAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineAxisModeMismatchAxisSelected));
                RaisePropertyChanged(nameof(IsOfflineAxisSelected));
                RaisePropertyChanged(nameof(IsOfflineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOpAxisOrIoSelected));
                RaisePropertyChanged(nameof(IsMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOpMotionAxisSelected));
                RaisePropertyChanged(nameof(SelectedIO));
                RaisePropertyChanged(nameof(IsIoSelected));
                RaisePropertyChanged(nameof(IsNonProhibitedIoSelected));
                RaisePropertyChanged(nameof(IsOnlineIoSelected));
                RaisePropertyChanged(nameof(IsOfflineIoSelected));
                RaisePropertyChanged(nameof(IsModuleSelected));
                RaisePropertyChanged(nameof(IsProhibitedModuleSelected));
                RaisePropertyChanged(nameof(IsNonProhibitedModuleSelected));
                RaisePropertyChanged(nameof(IsOnlineModuleSelected));
                RaisePropertyChanged(nameof(IsOfflineModuleSelected));
                RaisePropertyChanged(nameof(IsOpModuleSelected));
                RaisePropertyChanged(nameof(IsSafeOpPreOpOpModuleSelected));
                // SelectedModule itself is raised last, so its listeners run after all derived
                // flags have been announced.
                RaisePropertyChanged(nameof(SelectedModule));

                // The handlers are subscribed only after the new value is stored, because they
                // read the flags computed from SelectedModule.
                if (_selectedModule != null)
                {
                    _selectedModule.Module.PropertyChanged += SelectedModule_PropertyChanged;
                    _selectedModule.ModuleConfig.ModuleConfigChanged += SelectedModule_ModuleConfigChanged;
                }
            }
        }

        /// <summary>
        /// Maps each property of the selected module to the flags derived from it. IsOffline
        /// refreshes the online and offline flags, SlaveState the Op flags, and ControlMode the
        /// motion and manual flags. Any other property name raises nothing.
        /// </summary>
        private void SelectedModule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IOnlineInfo.IsOffline))
            {
                RaisePropertyChanged(nameof(IsOfflineAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOfflineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineAxisModeMismatchAxisSelected));

                RaisePropertyChanged(nameof(IsOnlineIoSelected));
                RaisePropertyChanged(nameof(IsOfflineIoSelected));

                RaisePropertyChanged(nameof(IsOnlineModuleSelected));
                RaisePropertyChanged(nameof(IsOfflineModuleSelected));
            }

            if (e.PropertyName == nameof(IEtherCatState.SlaveState))
            {
                RaisePropertyChanged(nameof(IsOpMotionAxisSelected));

                RaisePropertyChanged(nameof(IsOpModuleSelected));
                RaisePropertyChanged(nameof(IsSafeOpPreOpOpModuleSelected));

                RaisePropertyChanged(nameof(IsOpAxisOrIoSelected));
            }

            if (e.PropertyName == nameof(IAxis.ControlMode))
            {
                RaisePropertyChanged(nameof(IsMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineMotionAxisSelected));
                RaisePropertyChanged(nameof(IsOnlineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOfflineManualAxisSelected));
                RaisePropertyChanged(nameof(IsOpMotionAxisSelected));
            }
        }

        private void SelectedModule_ModuleConfigChanged(object sender, ModuleConfigChangedEventArgs e)
        {
            // Matched by the literal setting name. Only a change of Prohibited affects the flags
            // here.
            if (e.SettingName == "Prohibited")
            {
                RaisePropertyChanged(nameof(IsProhibitedModuleSelected));
                RaisePropertyChanged(nameof(IsNonProhibitedModuleSelected));
                RaisePropertyChanged(nameof(IsNonProhibitedAxisSelected));
                RaisePropertyChanged(nameof(IsNonProhibitedIoSelected));
            }
        }

        /// <summary>
        /// The as cast yields null when nothing is selected or the selection is of the other kind,
        /// and the Is...Selected flags build on that.
        /// </summary>
        public AxisCamp SelectedAxis => SelectedModule as AxisCamp;
        public IoCamp SelectedIO => SelectedModule as IoCamp;

        public bool IsAxisSelected => SelectedAxis != null;
        public bool IsIoSelected => SelectedIO != null;
        public bool IsModuleSelected => SelectedModule != null;

        /// <summary>
        /// Each flag checks IsModuleSelected, IsAxisSelected or IsIoSelected first, so &amp;&amp;
        /// stops before SelectedModule is dereferenced when it is null or of the wrong kind.
        /// </summary>
        public bool IsProhibitedModuleSelected => IsModuleSelected && SelectedModule.ModuleConfig.Prohibited.ConfigValue;
        public bool IsNonProhibitedModuleSelected => IsModuleSelected && !SelectedModule.ModuleConfig.Prohibited.ConfigValue;
        public bool IsNonProhibitedAxisSelected => IsAxisSelected && !SelectedModule.ModuleConfig.Prohibited.ConfigValue;
        public bool IsNonProhibitedIoSelected => IsIoSelected && !SelectedModule.ModuleConfig.Prohibited.ConfigValue;

        /// <summary>
        /// The cast assumes the selected module's Module implements IOnlineInfo. Otherwise reading
        /// the flag throws InvalidCastException.
        /// </summary>
        public bool IsOnlineAxisSelected => IsAxisSelected && !((IOnlineInfo)SelectedModule.Module).IsOffline;
        public bool IsOfflineAxisSelected => IsAxisSelected && ((IOnlineInfo)SelectedModule.Module).IsOffline;
        /// <summary>
        /// Any selected IO counts, whatever its EtherCAT state. An axis counts only when IsOp is
        /// true.
        /// </summary>
        public bool IsOpAxisOrIoSelected => (IsAxisSelected && ((IEtherCatState)SelectedModule.Module).IsOp) || IsIoSelected;

        /// <summary>
        /// Motion versus manual is decided by AxisModeHelper.IsMotionMode on the axis's current
        /// ControlMode. The manual flags are its negation, combined with online or offline.
        /// </summary>
        public bool IsMotionAxisSelected => IsAxisSelected && AxisModeHelper.IsMotionMode(SelectedAxis.Axis.ControlMode);
        public bool IsOnlineMotionAxisSelected => IsOnlineAxisSelected && AxisModeHelper.IsMotionMode(SelectedAxis.Axis.ControlMode);
        public bool IsOnlineManualAxisSelected => IsOnlineAxisSelected && !AxisModeHelper.IsMotionMode(SelectedAxis.Axis.ControlMode);
        public bool IsOfflineManualAxisSelected => IsOfflineAxisSelected && !AxisModeHelper.IsMotionMode(SelectedAxis.Axis.ControlMode);
        public bool IsOpMotionAxisSelected => IsMotionAxisSelected && SelectedAxis.Axis.IsOp;

        /// <summary>
        /// True when an online axis has a configured axis mode that differs from its actual value.
        /// </summary>
        public bool IsOnlineAxisModeMismatchAxisSelected => IsOnlineAxisSelected && SelectedAxis.AxisConfig.AxisMode_ConfigValue != SelectedAxis.AxisConfig.AxisMode_ActualValue;

        public bool IsOnlineIoSelected => IsIoSelected && !((IOnlineInfo)SelectedModule.Module).IsOffline;
        public bool IsOfflineIoSelected => IsIoSelected && ((IOnlineInfo)SelectedModule.Module).IsOffline;

        public bool IsOnlineModuleSelected => IsModuleSelected && !((IOnlineInfo)SelectedModule.Module).IsOffline;
        public bool IsOfflineModuleSelected => IsModuleSelected && ((IOnlineInfo)SelectedModule.Module).IsOffline;
        public bool IsOpModuleSelected => IsModuleSelected && ((IEtherCatState)SelectedModule.Module).IsOp;
        public bool IsSafeOpPreOpOpModuleSelected => IsModuleSelected && ((IEtherCatState)SelectedModule.Module).IsPreOpSafeOpOp;

        /// <summary>
        /// These are deferred LINQ queries over the current lists, so each enumeration sees modules
        /// added or removed after the call.
        /// </summary>
        public IEnumerable<IAxisModel> GetAxisModels() => Axes.Select(a => a.Axis);
        public IEnumerable<IIoModel> GetIoModels() => IoModules.Select(a => a.IO);
        public IEnumerable<IAxisModel> GetOnlineAxes() => GetAxisModels().Where(a => a.IsOnline);
        public IEnumerable<IIoModel> GetOnlineIoModules() => GetIoModels().Where(a => a.IsOnline);
        public IEnumerable<IAxisConfig> GetAxisConfigs() => Axes.Select(a => a.AxisConfig);
        public IEnumerable<IIoConfig> GetIoConfigs() => IoModules.Select(a => a.IoConfig);
        /// <summary>
        /// Axis configs come first, then IO configs. Cast widens the element type so that Union can
        /// merge the two sequences.
        /// </summary>
        public IEnumerable<IModuleConfig> GetModuleConfigs() => GetAxisConfigs().Cast<IModuleConfig>().Union(GetIoConfigs());
    }

    /// <summary>
    /// This payload is sent on each selection change. SelectdAxis is null unless an axis is
    /// selected.
    /// </summary>
    public class SelectedAxisChangedMessage
    {

        public SelectedAxisChangedMessage(AxisCamp selectdAxis)
        {
            SelectdAxis = selectdAxis;
        }

        public AxisCamp SelectdAxis { get; }
    }
}
