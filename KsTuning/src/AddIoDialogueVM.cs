/*
 * View model for a dialog that adds one offline I/O module. It keeps the module name and the input
 * and output lengths as text. It also keeps an element type for each direction and two flags that
 * choose whether I/O variables are created for inputs and for outputs. Each setter raises change
 * notifications for its derived values and for OkCommand. The name and both lengths also re-run
 * their validation rule, and validation state reaches the view through IsOkButtonEnabled.
 * OkCommand adds the module through the modules adder, writes the parsed lengths into its config,
 * and then creates input and output variables as the flags ask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsTuning.RennoTo;
using MvvmValidation;

namespace KsTuning
{
    public class AddIoDialogueVM : ValidatableViewModel
    {
        /// <summary>
        /// Creates the module when OkCommand runs.
        /// </summary>
        readonly IModulesAdder _modulesAdder;
        /// <summary>
        /// Passed to IoVariableCreator so that the generated I/O variables are registered with the
        /// global variables.
        /// </summary>
        readonly IGlobalVariableManager _globalVariableManager;
        string _variableNameInput;
        /// <summary>
        /// Raw text of the lengths; InputLengthInputVal and OutputLengthInputVal parse it again on
        /// every read.
        /// </summary>
        string _inputLengthInput;
        string _outputLengthOutput;
        /// <summary>
        /// Nullable BindingItem values; the ...Val properties unwrap them into IEC_Type.
        /// </summary>
        BindingItem? _selectedInputType;
        BindingItem? _selectedOutputType;
        bool _createInputVarsAutomatically;
        bool _createOutputVarsAutomatically;

        /// <summary>
        /// Fills every input with a default before the validation rules are added: a generated
        /// module name, lengths of 16, BOOL for both types, and both auto-create flags on.
        /// </summary>
        public AddIoDialogueVM(
            IModuleConfigs moduleConfigs,
            IModulesAdder modulesAdder,
            IVariableNameValidator variableNameValidator,
            IGlobalVariableManager globalVariableManager
        )
        {
            this._modulesAdder = modulesAdder;
            this._globalVariableManager = globalVariableManager;

            // The default name comes from the existing module configs and the same name validator
            // that later checks user edits.
            this.VariableNameInput = CampBuilderHelper.GetNewModuleCustomName(false, moduleConfigs.GetModuleConfigs(), variableNameValidator);
            InputLengthInput = "16";
            OutputLengthInput = "16";

            // Single throws if the supported I/O types contain no BOOL entry or more than one, so
            // the constructor depends on exactly one match.
            SelectedInputType = AvailableIoTypes.Single(a => (IEC_Type)a.Value == IEC_Type.BOOL);
            SelectedOutputType = AvailableIoTypes.Single(a => (IEC_Type)a.Value == IEC_Type.BOOL);
            CreateInputVarsAutomatically = true;
            CreateOutputVarsAutomatically = true;

            Validator.AddRule(
                nameof(this.VariableNameInput),
                () =>
                {
                    return variableNameValidator.ValidateNewName(this.VariableNameInput, null);
                });
            // The parsed uint? is widened to double? for the helper; text that does not parse
            // yields null here.
            Validator.AddRule(
                nameof(this.InputLengthInput),
                () => RuleResultHelper.AssertEqualOrLarger0((double?)this.InputLengthInputVal));
            Validator.AddRule(
                nameof(this.OutputLengthInput),
                () => RuleResultHelper.AssertEqualOrLarger0((double?)this.OutputLengthInputVal));
        }

        public string VariableNameInput
        {
            get { return _variableNameInput; }
            set
            {
                if (string.Equals(_variableNameInput, value, StringComparison.Ordinal)) { return; }
                _variableNameInput = value;
                // Raising OkCommand makes bindings re-read the property, which returns the same
                // cached command instance.
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(VariableNameInput));
                this.Validator.ValidateCaller(nameof(this.VariableNameInput));
            }
        }

        public string InputLengthInput
        {
            get { return this._inputLengthInput; }
            set
            {
                if (string.Equals(_inputLengthInput, value, StringComparison.Ordinal)) { return; }
                this._inputLengthInput = value;
                RaisePropertyChanged(nameof(InputLengthInputVal));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(InputLengthInput));
                this.Validator.ValidateCaller(nameof(InputLengthInput));
            }
        }

        /// <summary>
        /// Re-parsed on every read, so it always reflects the current text.
        /// </summary>
        public uint? InputLengthInputVal => this.InputLengthInput.ToUint();

        public string OutputLengthInput
        {
            get { return this._outputLengthOutput; }
            set
            {
                if (string.Equals(_outputLengthOutput, value, StringComparison.Ordinal)) { return; }
                this._outputLengthOutput = value;
                RaisePropertyChanged(nameof(OutputLengthInputVal));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(OutputLengthInput));
                this.Validator.ValidateCaller(nameof(OutputLengthInput));
            }
        }

        public uint? OutputLengthInputVal => this.OutputLengthInput.ToUint();

        /// <summary>
        /// Re-enumerated and rebuilt on each access, so every read produces fresh BindingItem
        /// values.
        /// </summary>
        public IEnumerable<BindingItem> AvailableIoTypes => IEC_Type_Helper.GetSupportedIoType().Select(a => a.ToBindingItem());

        public BindingItem? SelectedInputType
        {
            get { return this._selectedInputType; }
            set
            {
                // BindingItem is a value type here, so Nullable.Equals compares selections through
                // its Equals instead of by reference.
                if (Nullable.Equals(this._selectedInputType, value)) { return; }
                this._selectedInputType = value;
                RaisePropertyChanged(nameof(SelectedInputTypeVal));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(SelectedInputType));
            }
        }

        public IEC_Type? SelectedInputTypeVal
        {
            get
            {
                if (this.SelectedInputType is null) { return null; }
                // The first .Value unwraps the nullable item, and the second is the item's stored
                // payload, cast to the IEC type.
                return (IEC_Type?)this.SelectedInputType.Value.Value;
            }
        }

        public BindingItem? SelectedOutputType
        {
            get { return this._selectedOutputType; }
            set
            {
                if (Nullable.Equals(this._selectedOutputType, value)) { return; }
                this._selectedOutputType = value;
                RaisePropertyChanged(nameof(SelectedOutputTypeVal));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(SelectedOutputType));
            }
        }

        public IEC_Type? SelectedOutputTypeVal
        {
            get
            {
                if (this.SelectedOutputType is null) { return null; }
                return (IEC_Type?)this.SelectedOutputType.Value.Value;
            }
        }

        public bool CreateInputVarsAutomatically
        {
            get { return this._createInputVarsAutomatically; }
            set
            {
                if (this._createInputVarsAutomatically == value) { return; }
                this._createInputVarsAutomatically = value;
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(CreateInputVarsAutomatically));
            }
        }

        public bool CreateOutputVarsAutomatically
        {
            get { return this._createOutputVarsAutomatically; }
            set
            {
                if (this._createOutputVarsAutomatically == value) { return; }
                this._createOutputVarsAutomatically = value;
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(CreateOutputVarsAutomatically));
            }
        }

        /// <summary>
        /// Called when validation results change; the only dependent value is the OK button's
        /// enabled state.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            this.RaisePropertyChanged(nameof(IsOkButtonEnabled));
        }

        /// <summary>
        /// True when no validation rule currently reports an error.
        /// </summary>
        public bool IsOkButtonEnabled => !HasErrors;

        RelayCommand _okCommand;
        public RelayCommand OkCommand
        {
            get
            {
                // Created lazily once and reused by later reads.
                return this._okCommand ?? (this._okCommand = new RelayCommand(() =>
                {
                    var ioCamp = this._modulesAdder.AddOfflineIO(0, 0, 0, 0, HardwareListVM.DEFAULT_IO_DEVICE_NAME, false, VariableNameInput);
                    // Nullable .Value throws InvalidOperationException if the length text does not
                    // parse, because the command itself performs no validation check.
                    ioCamp.ModuleConfig.InputLength.ConfigValue = this.InputLengthInputVal.Value;
                    ioCamp.ModuleConfig.OutputLength.ConfigValue = this.OutputLengthInputVal.Value;

                    // Both CreateIoVariables calls pass both types and both lengths; only the
                    // IoType argument differs, Input here and Output below. With the defaults,
                    // both run and create BOOL variables for 16 input and 16 output positions.
                    if (this.CreateInputVarsAutomatically == true)
                    {
                        IoVariableCreator.CreateIoVariables(_globalVariableManager,
                            this.SelectedInputTypeVal,
                            this.SelectedOutputTypeVal,
                            this.InputLengthInputVal.Value,
                            this.OutputLengthInputVal.Value,
                            this.VariableNameInput, ioCamp.ModuleConfig.IndexConfigVal, ioCamp.IoVarManager, IoType.Input,
                            RennoToLocator.IoVarFactory
                            );
                    }
                    if (CreateOutputVarsAutomatically == true)
                    {
                        IoVariableCreator.CreateIoVariables(_globalVariableManager,
                            this.SelectedInputTypeVal,
                            this.SelectedOutputTypeVal,
                            this.InputLengthInputVal.Value,
                            this.OutputLengthInputVal.Value,
                            this.VariableNameInput, ioCamp.ModuleConfig.IndexConfigVal, ioCamp.IoVarManager, IoType.Output,
                            RennoToLocator.IoVarFactory
                            );
                    }

                }));
            }
        }

        RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(() =>
                {

                }));
            }
        }
    }
}
