/*
 * Backs the log selection window. RecreateInnerVMs builds a standard tab and a trace tab from the
 * current selections, buffers and controllers, and listens to both for HasErrors changes so that
 * IsApplyCommandEnabled is announced again. OK and Apply run the same path: each tab writes its
 * choices back, then user settings are saved. Selectable and FilterSelect pair a value with a
 * display name and a check state, and SelectableExtensions picks out the checked values when
 * changes are applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogSelectWindowVM : PropertyChangedBase
    {
        private readonly ILogSelectionContainer _selections;
        private readonly ILogControllerContainer _controllers;
        private readonly ILogMemoryContainer _memories;
        private readonly ISettingsManager<KingStarAnalysisConsoleSettings> _settingsManager;
        private readonly ICategoryMemory _categoryMemory;

        public LogSelectWindowVM(ILogSelectionContainer logSelectionContainer, ILogControllerContainer logControllerContainer, ILogMemoryContainer logMemoryContainer, ISettingsManager<KingStarAnalysisConsoleSettings> settingsManager, ICategoryMemory categoryMemory)
        {
            _selections = logSelectionContainer;
            _controllers = logControllerContainer;
            _memories = logMemoryContainer;
            _settingsManager = settingsManager;
            _categoryMemory = categoryMemory;
        }

        /// <summary>
        /// Must run before either command is used, since ApplyChanges dereferences both tabs. Each
        /// call builds fresh tab VMs from the current selection state, so edits left unapplied in
        /// the previous tabs are dropped.
        /// </summary>
        public void RecreateInnerVMs()
        {
            StandardTab = new StdLogSelectTabVM(_selections.StatusLogSelection, _selections.UserLogSelection, _memories.KsStatusBuffer, _memories.KsUserBuffer, _controllers.StandardLogController, EnumExtensions.GetMessageTypes(LogType.Standard, false), _categoryMemory);
            TraceTab = new TraceLogSelectTabVM(_selections.TraceLogSelection, _memories.KsTraceBuffer, _controllers.TraceLogController, EnumExtensions.GetMessageTypes(LogType.Trace, false));

            // Handlers are attached here and not in the setters, so a tab assigned directly
            // through StandardTab or TraceTab would not relay its HasErrors changes.
            StandardTab.PropertyChanged += Tab_PropertyChanged;
            TraceTab.PropertyChanged += Tab_PropertyChanged;
            // Announces the enable state once both tabs exist and their handlers are attached.
            RaisePropertyChanged(nameof(IsApplyCommandEnabled));
        }

        /// <summary>
        /// Relays a tab's HasErrors change as a change of IsApplyCommandEnabled; every other
        /// property change from the tabs is ignored.
        /// </summary>
        private void Tab_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasErrors" || e.PropertyName == nameof(ValidatableViewModelBase.HasErrors))
            {
                RaisePropertyChanged(nameof(IsApplyCommandEnabled));
            }
        }

        private StdLogSelectTabVM standardTab;
        public StdLogSelectTabVM StandardTab
        {
            get => standardTab;
            set
            {
                // The equality check keeps a re-assignment of the same tab from raising four
                // notifications.
                if (Equals(standardTab, value))
                {
                    return;
                }

                standardTab = value;
                // Besides its own name, the setter announces the enable state, which reads this
                // tab, and both command properties.
                RaisePropertyChanged(nameof(IsApplyCommandEnabled));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(ApplyCommand));
                RaisePropertyChanged(nameof(StandardTab));
            }
        }

        private TraceLogSelectTabVM traceTab;
        public TraceLogSelectTabVM TraceTab
        {
            get => traceTab;
            set
            {
                if (Equals(traceTab, value))
                {
                    return;
                }

                traceTab = value;
                RaisePropertyChanged(nameof(IsApplyCommandEnabled));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(ApplyCommand));
                RaisePropertyChanged(nameof(TraceTab));
            }
        }

        /// <summary>
        /// Null tabs count as disabled, so this is false until RecreateInnerVMs runs; after that,
        /// both tabs must report no errors. For example, a valid standard tab with a trace tab
        /// whose AxisIndexesEditor has errors gives false.
        /// </summary>
        public bool IsApplyCommandEnabled => !(StandardTab == null || TraceTab == null) && !StandardTab.HasErrors && !TraceTab.HasErrors;

        /// <summary>
        /// Both commands are created on first read and then cached; neither has a can-execute
        /// check, so IsApplyCommandEnabled is the only enable state this VM exposes.
        /// </summary>
        private RelayCommand _OkCommand;
        public RelayCommand OkCommand => _OkCommand ?? (_OkCommand = new RelayCommand(() => ApplyChanges()));

        private RelayCommand _applyCommand;
        public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(() => ApplyChanges()));

        /// <summary>
        /// Vertical scroll offset held on the VM; a notification is raised only when the value
        /// actually changes.
        /// </summary>
        private double scrollVertical;
        public double ScrollVertical
        {
            get => scrollVertical;
            set
            {
                if (this.scrollVertical == value) return;
                this.scrollVertical = value;
                RaisePropertyChanged(nameof(ScrollVertical));
            }
        }

        /// <summary>
        /// Runs the standard tab first, then the trace tab, then saves settings; a null tab throws
        /// before the settings save is reached.
        /// </summary>
        private void ApplyChanges()
        {
            StandardTab.ApplyChanges();
            TraceTab.ApplyChanges();
            _settingsManager.SaveUserSettings();
        }
    }


    /// <summary>
    /// Wraps a value with a display name and a check state; Value and Name are fixed at
    /// construction, and only IsSelected can change.
    /// </summary>
    public class Selectable<T> : PropertyChangedBase
    {
        private bool isSelected;

        public Selectable(T value, string name, bool isSelected)
        {
            this.Value = value;
            this.Name = name;
            // Goes through the property setter, but no handler can be attached yet, so the
            // notification reaches no one.
            this.IsSelected = isSelected;
        }

        public T Value { get; }

        public string Name { get; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                {
                    return;
                }

                this.isSelected = value;
                this.RaisePropertyChanged(nameof(IsSelected));
            }
        }
    }

    public static class SelectableExtensions
    {
        /// <summary>
        /// Deferred query: IsSelected is read when the result is enumerated, not when this is
        /// called, so later toggles change what a stored result yields.
        /// </summary>
        public static IEnumerable<T> SelectedValues<T>(this IEnumerable<Selectable<T>> list)
        { 
            return list.Where(d => d.IsSelected).Select(d => d.Value);
        }

        /// <summary>
        /// The same deferred filter for FilterSelect lists, keeping the items in their original
        /// order.
        /// </summary>
        public static IEnumerable<T> SelectedValues<T>(this IEnumerable<FilterSelect<T>> list)
        { 
            return list.Where(d => d.IsSelected).Select(d => d.Value);
        }
    }

    /// <summary>
    /// Adds a second flag, IsLogSelectionSelected, that comes from a callback rather than from the
    /// user; it is filled once in the constructor and refreshed only when UpdateSelectionSelected
    /// is called.
    /// </summary>
    public class FilterSelect<T> : Selectable<T>
    {
        private readonly Func<bool> _getLogSelectionSelected;

        public FilterSelect(T value, string name, bool isSelected, Func<bool> getLogSelectionSelected) : base(value, name, isSelected)
        {
            _getLogSelectionSelected = getLogSelectionSelected;
            // First read of the callback; a null callback throws here.
            UpdateSelectionSelected();
        }

        public void UpdateSelectionSelected()
        {
            IsLogSelectionSelected = _getLogSelectionSelected.Invoke();
        }

        private bool isLogSelectionSelected;
        public bool IsLogSelectionSelected
        {
            get => isLogSelectionSelected;

            private set
            {
                if (isLogSelectionSelected == value)
                {
                    return;
                }

                this.isLogSelectionSelected = value;
                this.RaisePropertyChanged(nameof(IsLogSelectionSelected));
            }
        }
    }
}
