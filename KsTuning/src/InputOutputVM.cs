/*
 * Serves as the view model for a screen that edits the input and output variable lists held in
 * IoConfig. While the I/O model is online it refreshes every variable's current value. It sorts
 * either list by a column name, and adds, deletes or writes variables through methods and
 * commands. The list contents live in the shared IoConfig, so sorting, adding or deleting changes
 * that object directly rather than a local copy.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using log4net;

namespace KsTuning
{
    public class InputOutputVM : OnlineValuesUpdatableViewModel
    {
        static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        readonly IVariableNameValidator _varNameValidator;
        readonly IKMessageBoxService _messageBoxService;

        public InputOutputVM(IIoModel io, IIoConfig ioConfig,
            IVariableNameValidator variableNameValidator, IKMessageBoxService messageBoxService,IUiUpdatablesRepository uiUpdatablesRepository) : base(uiUpdatablesRepository)
        {
            IoModel = io;
            IoConfig = ioConfig;
            _varNameValidator = variableNameValidator;
            _messageBoxService = messageBoxService;

            // Each config length setting is paired with the name of the string property that holds
            // its entered text.
            BindSetting(IoConfig.InputLength, nameof(ExpectedInputLengthInput));
            BindSetting(IoConfig.OutputLength, nameof(ExpectedOutputLengthInput));
        }

        public IIoConfig IoConfig { get; }

        public IIoModel IoModel { get; }

        public IEnumerable<BindingItem> NumberFormatValues =>
            Enum.GetValues(typeof(NumberFormat)).Cast<NumberFormat>()
            .Select(a => a.ToBindingItem());

        /// <summary>
        /// Runs synchronously and always returns a completed task; the async signature only
        /// satisfies the base class.
        /// </summary>
        public override Task UpdateUiValuesAsync(CancellationToken token)
        {
            // A local function, so the same stop condition is checked again before each variable;
            // going offline or a stop request ends the pass midway.
            bool WhetherToStopExecution() => IsNoNeedToUpdateOnlineValues || !IoModel.IsOp;
            if (WhetherToStopExecution())
            {
                return Task.CompletedTask;
            }
            // Union drops a variable that appears in both lists. ToList takes a snapshot, so
            // adding or deleting variables during the pass cannot break the loop.
            foreach (IInputOutputVarBase inputOutputVarBase in IoConfig.InputVariables.Cast<IInputOutputVarBase>()
                .Union(IoConfig.OutputVariables).ToList())
            {
                if (WhetherToStopExecution())
                {
                    break;
                }
                // Each variable is guarded on its own, so one failing read is only logged and the
                // rest are still refreshed.
                try
                {
                    inputOutputVarBase.UpdateCurrentValue();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                }
            }

            return Task.CompletedTask;
        }

        string _expectedInputLengthInput;
        public string ExpectedInputLengthInput
        {
            get => _expectedInputLengthInput;
            set
            {
                // Ordinal comparison; assigning the same text raises no change notification.
                if (string.Equals(_expectedInputLengthInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _expectedInputLengthInput = value;
                RaisePropertyChanged();
            }
        }
        string _expectedOutputLengthInput;
        public string ExpectedOutputLengthInput
        {
            get => _expectedOutputLengthInput;
            set
            {
                if (string.Equals(_expectedOutputLengthInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _expectedOutputLengthInput = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// An empty or null column name leaves the list untouched.
        /// </summary>
        public void SortInputVariables(SortDescription sortDesc)
        {
            if (string.IsNullOrEmpty(sortDesc.PropertyName)) return;
            if (sortDesc.Direction == ListSortDirection.Ascending)
            {
                // A new ObservableCollection is assigned instead of sorting in place. OrderBy is
                // stable, so variables with equal keys keep their previous relative order.
                IoConfig.InputVariables = new System.Collections.ObjectModel.ObservableCollection<IInputVar>(
                    IoConfig.InputVariables.OrderBy(a => GetProperyValue(a, sortDesc.PropertyName)));
            }
            else
            {
                IoConfig.InputVariables = new System.Collections.ObjectModel.ObservableCollection<IInputVar>(
                    IoConfig.InputVariables.OrderByDescending(a => GetProperyValue(a, sortDesc.PropertyName)));
            }
        }

        public void SortOutputVariables(SortDescription sortDesc)
        {
            if (string.IsNullOrEmpty(sortDesc.PropertyName)) return;
            if (sortDesc.Direction == ListSortDirection.Ascending)
            {
                IoConfig.OutputVariables = new System.Collections.ObjectModel.ObservableCollection<IOutputVar>(
                    IoConfig.OutputVariables.OrderBy(a => GetProperyValue(a, sortDesc.PropertyName)));
            }
            else
            {
                IoConfig.OutputVariables = new System.Collections.ObjectModel.ObservableCollection<IOutputVar>(
                    IoConfig.OutputVariables.OrderByDescending(a => GetProperyValue(a, sortDesc.PropertyName)));
            }
        }

        /// <summary>
        /// The new variable gets the same model, config, validator and message service as the view
        /// model.
        /// </summary>
        public void AddInputVariable()
        {
            IoConfig.InputVariables.Add(new InputVar(IoModel, IoConfig,
                _varNameValidator, _messageBoxService));
        }

        public void AddOutputVariable()
        {
            IoConfig.OutputVariables.Add(new OutputVar(IoModel, IoConfig, 
                _varNameValidator,_messageBoxService));
        }

        /// <summary>
        /// Maps a sort column name to the value used as the sort key. The case labels are built
        /// with nameof, so they match the property names exactly.
        /// </summary>
        object GetProperyValue(IInputOutputVarBase target, string propertyName)
        {
            switch (propertyName)
            {
                case nameof(target.Name):
                    return target.Name;
                case nameof(target.TypeSortSequence):
                    return target.TypeSortSequence;
                case nameof(target.Offset):
                    return target.Offset;
                // A nested path such as "BitRange.SortSequence" sorts by the bit range's own
                // sequence value.
                case nameof(target.BitRange) + "." + nameof(target.BitRange.SortSequence):
                    return target.BitRange.SortSequence;
                case nameof(target.Format):
                    return target.Format;
                case nameof(target.CurrentValueSortSequence):
                    return target.CurrentValueSortSequence;
            }
            // Any unrecognised name gives every item the same key 1. Because the sort is stable,
            // the list keeps its current order.
            KDebugger.ShowErrorIfDebugOrUnitTest("GetProperyValue failed");
            return 1;
        }

        RelayCommand<IInputOutputVarBase> _deleteVarCommand;
        public RelayCommand<IInputOutputVarBase> DeleteVarCommand =>
            _deleteVarCommand ?? (_deleteVarCommand = new RelayCommand<IInputOutputVarBase>(param =>
            {
                // The variable is disposed first, then removed from whichever list its runtime
                // type matches. A variable that is neither an input nor an output is only
                // disposed.
                param.Dispose();
                switch (param)
                {
                    case IInputVar input:
                        IoConfig.InputVariables.Remove(input);
                        return;
                    case IOutputVar output:
                        IoConfig.OutputVariables.Remove(output);
                        return;
                }
            }));

        RelayCommand<IOutputVar> _writeOutputCommand;
        public RelayCommand<IOutputVar> WriteOutputCommand =>
            _writeOutputCommand ?? (_writeOutputCommand = new RelayCommand<IOutputVar>(param =>
            {
                // Delegates the actual write of the output value to the variable itself.
                param.Write();
            }));
    }
}
