/*
 * View model base for the input and output tabs of one IO camp. It keeps an editable text copy of
 * the camp's bit length in step with the camp config, choosing InputLength or OutputLength by the
 * IoType given at construction. Valid edits are written back to the config, and each variable's
 * BitRange text is then rechecked against the new length. It watches every variable in the DI or
 * DO list and turns that list's per-variable flags into four column-visibility flags, re-watching
 * whenever the list changes. Commands open add and assign dialogs, or pass unassign and delete
 * requests to IoVarManager.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// VM base for Input/Output tab
    /// </summary>
    public abstract class AfInputOutputVMBase : ValidatableViewModel
    {

        /// <summary>
        /// Input type or output type of IO
        /// </summary>
        private readonly IoType _ioType;

        /// <summary>
        /// The current IO camp
        /// </summary>
        protected IoCamp _io;

        /// <summary>
        /// Alframework
        /// </summary>
        protected AlFramework _alframework;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="io"></param>
        /// <param name="alframework"></param>
        /// <param name="ioType"></param>
        public AfInputOutputVMBase(IoCamp io, AlFramework alframework, IoType ioType)
        {
            _io = io;

            _ioType = ioType;

            _alframework = alframework;

            // BitLength reads both _io and _ioType, so both must be assigned before this first
            // sync of the text field.
            LengthInput = BitLength.ToString();
            // Both length configs trigger a refresh, though BitLength reads only one of them.
            // Setting the same text returns early in the LengthInput setter, so an unrelated
            // config change has no effect.
            _io.IoConfig.InputLength.ConfigChanged += (s, e) =>
            {
                LengthInput = BitLength.ToString();
            };
            _io.IoConfig.OutputLength.ConfigChanged += (s, e) =>
            {
                LengthInput = BitLength.ToString();
            };

            // The rule fails when LengthInputVal is null, that is, when ToUint yields no value for
            // the current text.
            this.Validator.AddRule(nameof(LengthInput), () => RuleResultHelper.AssertNotNull(LengthInputVal));

            // Input camps watch the DI list and every other type watches the DO list. This choice
            // must match the Variables collection the subclass returns.
            if (ioType == IoType.Input)
            {
                watch(_io.IoVarManager.DiVariables);
                // On any change to the collection, the same collection is passed to watch again.
                // This moves the handlers onto its current items and recomputes visibility.
                _io.IoVarManager.DiVariables.CollectionChanged += (s, e) =>
                {
                    watch(_io.IoVarManager.DiVariables);
                };
            }
            else
            {
                watch(_io.IoVarManager.DoVariables);
                _io.IoVarManager.DoVariables.CollectionChanged += (s, e) =>
                {
                    watch(_io.IoVarManager.DoVariables);
                };
            }
        }

        /// <summary>
        /// Holds the collection last passed to watch, and is null until the first call.
        /// updateColumnVisibility reads it, so watch must run before any visibility update.
        /// </summary>
        IEnumerable<IoVar> _currentWatchedVars;
        private void watch(IEnumerable<IoVar> ioVars)
        {
            if(_currentWatchedVars!=null)
            {
                foreach (var a in _currentWatchedVars)
                {
                    // Every handler from the previous pass is removed before new ones are added.
                    // An item present in both passes then ends up with exactly one subscription.
                    a.PropertyChanged -= IoVar_PropertyChanged;
                }
            }

            _currentWatchedVars = ioVars;

            foreach (var a in ioVars)
            {
                a.PropertyChanged += IoVar_PropertyChanged;
            }
            
            // Recomputes the flags because the set of watched items may have changed.
            updateColumnVisibility();
        }

        /// <summary>
        /// Any property change on any watched variable triggers a full recompute, whatever the
        /// property name.
        /// </summary>
        private void IoVar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            updateColumnVisibility();
        }

        private void updateColumnVisibility()
        {
            // Each flag is true if at least one watched variable asks for that column. An empty
            // list hides all four columns, since Any on an empty sequence is false.
            IsArrayColumnVisible = _currentWatchedVars.Any(a => a.IsArrayColumnVisible);
            IsBitOffsetColumnVisible = _currentWatchedVars.Any(a => a.IsBitOffsetColumnVisible);
            IsByteOffsetColumnVisible = _currentWatchedVars.Any(a => a.IsByteOffsetColumnVisible);
            IsBitRangeColumnVisible = _currentWatchedVars.Any(a => a.IsBitRangeColumnVisible);
        }


        /// <summary>
        /// Indicate if we should make Array column (column to set the array size) visible
        /// </summary>
        private bool _isArrayColumnVisible;

        public bool IsArrayColumnVisible
        {
            get => _isArrayColumnVisible;
            private set
            {
                // The equality guard means bindings are notified only on a real change; the three
                // setters below work the same way.
                if (_isArrayColumnVisible == value)
                    return;

                _isArrayColumnVisible = value;

                RaisePropertyChanged(nameof(IsArrayColumnVisible));
            }
        }

        /// <summary>
        /// Indicate if we should make IsBitOffsetColumnVisible column visible
        /// </summary>
        private bool _isBitOffsetColumnVisible;

        public bool IsBitOffsetColumnVisible
        {
            get => _isBitOffsetColumnVisible;
            private set
            {
                if (_isBitOffsetColumnVisible == value)
                    return;

                _isBitOffsetColumnVisible = value;

                RaisePropertyChanged(nameof(IsBitOffsetColumnVisible));
            }
        }

        /// <summary>
        /// Indicate if we should make IsByteOffsetColumnVisible column visible
        /// </summary>
        private bool _isByteOffsetColumnVisible;

        public bool IsByteOffsetColumnVisible
        {
            get => _isByteOffsetColumnVisible;
            private set
            {
                if (_isByteOffsetColumnVisible == value)
                    return;

                _isByteOffsetColumnVisible = value;

                RaisePropertyChanged(nameof(IsByteOffsetColumnVisible));
            }
        }


        /// <summary>
        /// Indicate if we should make IsBitRangeColumnVisible column visible
        /// </summary>
        private bool _isBitRangeColumnVisible;

        public bool IsBitRangeColumnVisible
        {
            get => _isBitRangeColumnVisible;
            private set
            {
                if (_isBitRangeColumnVisible == value)
                    return;

                _isBitRangeColumnVisible = value;

                RaisePropertyChanged(nameof(IsBitRangeColumnVisible));
            }
        }



        /// <summary>
        /// The length of input/output bit length
        /// 
        /// if input, then use InputLength
        /// else, use OutputLength
        /// 
        /// </summary>
        private uint BitLength
        {
            get
            {
                // Any IoType other than Input reads OutputLength.
                if (_ioType != IoType.Input)
                {
                    return _io.IoConfig.OutputLength.ConfigValue;
                }
                else // Input
                {
                    return _io.IoConfig.InputLength.ConfigValue;
                }
            }
            set
            {
                // Returns early on an unchanged value, so echoing the config back (for example
                // from the ConfigChanged handlers) writes nothing and raises no notifications.
                if (BitLength == value)
                    return;

                if (_ioType == IoType.Input)
                {
                    _io.IoConfig.InputLength.ConfigValue = value;
                }
                else
                {
                    _io.IoConfig.OutputLength.ConfigValue = value;
                }
                // Notifies the two dialog commands along with BitLength. Both read BitLength when
                // they run, so the dialogs open with the current length.
                RaisePropertyChanged(nameof(AddVarCommand));
                RaisePropertyChanged(nameof(AssignVarCommand));
                RaisePropertyChanged(nameof(BitLength));
            }
        }



        private string _lengthInput;

        /// <summary>
        /// The Input/Output bit length of this camp
        /// </summary>
        public string LengthInput
        {
            get => _lengthInput;
            set
            {
                // Identical text returns here, before any validation or write-back.
                if (string.Equals(_lengthInput, value, StringComparison.Ordinal))
                    return;

                _lengthInput = value;

                // LengthInputVal is derived from this text, so it is notified as well.
                this.RaisePropertyChanged(nameof(LengthInputVal));
                this.RaisePropertyChanged(nameof(LengthInput));

                // Only text that passes the rule reaches the config. Invalid text stays in the
                // field alone until RevertInvalidInput_and_SetToModel resets it.
                if(Validator.ValidateCaller(nameof(LengthInput)).IsValid)
                {
                    BitLength = LengthInputVal.Value;

                    // Real time update error info in case a valid LengthInput is detected, in which case we don't need wait the validation
                    // to see updated the error/warning info (that was associated with the item in VariableList).
                    foreach (var a in Variables)
                    {
                        // A null range (no range can be built from the type, array length and
                        // offsets) gives an empty BitRange.
                        var _range = IoVar.GetBitRange(a.VarType, a.ArrayLength, a.ByteOffset, a.BitOffset);
                        if (_range == null)
                        {
                            a.BitRange = "";
                        }
                        else
                        {
                            // Each range is checked against the new length. If it fails, the error
                            // message replaces the range text. For example, entering "16" writes
                            // 16 to the config and checks every variable's range against 16.
                            var _error = CompileValidator.ValidateRangeForIoVar(_range.Value, LengthInputVal.Value);
                            a.BitRange = _error?.Message ?? _range.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The converted int variant of BitLengthInput
        /// </summary>
        public uint? LengthInputVal => LengthInput.ToUint();



        private RelayCommand _addVarCommand;

        /// <summary>
        /// Created once on first access. The dialog gets the bit length current at the moment the
        /// command runs.
        /// </summary>
        public RelayCommand AddVarCommand => _addVarCommand ??
            (_addVarCommand = new RelayCommand(() =>
            {
                var _new_window = new NewIoPlcVar(BitLength, _io, _ioType);

                // The main window is set as owner before the modal ShowDialog call, which blocks
                // until the dialog closes.
                Locator.MainWindow.OwnWindow(_new_window);

                _new_window.ShowDialog();
            }));


        private RelayCommand _assignVarCommand;

        public RelayCommand AssignVarCommand => _assignVarCommand ??
            (_assignVarCommand = new RelayCommand(() =>
            {
                // The argument order differs from NewIoPlcVar: the camp comes before the length
                // here.
                var _new_window = new AssignIoPlcVar(_io, BitLength, _ioType);

                Locator.MainWindow.OwnWindow(_new_window);

                _new_window.ShowDialog();
            }));


        private RelayCommand<IoVar> _unassignVarCommand;
        
        public RelayCommand<IoVar> UnassignVarCommand => _unassignVarCommand ??
            (_unassignVarCommand = new RelayCommand<IoVar>((IoVar param) =>
            {
                // The variable comes from the command parameter bound in the view, and the
                // unassign is passed to IoVarManager for this tab's IoType.
                _io.IoVarManager.UnassignIoVar(param, _ioType);
            }));


        private RelayCommand<IoVar> _deleteVarCommand;
        
        public RelayCommand<IoVar> DeleteVarCommand => _deleteVarCommand ??
            (_deleteVarCommand = new RelayCommand<IoVar>((IoVar param) =>
            {
                // The delete is passed to IoVarManager with this tab's IoType and true as the
                // third argument.
                _io.IoVarManager.DeleteIoVar(param, _ioType, true);
            }));


        /// <summary>
        /// Revert invalid input of LengthInput with current Variable
        /// </summary>
        /// <returns></returns>
        public override Task RevertInvalidInput_and_SetToModel()
        {
            // When the text fails its rule, it is reset from the config. For example, "abc" with
            // an output length of 64 becomes "64", and the setter then revalidates and passes. The
            // work is synchronous, so an already completed task is returned.
            if (!Validator.GetResult(nameof(LengthInput)).IsValid)
                LengthInput = BitLength.ToString();

            return Task.CompletedTask;
        }


        /// <summary>
        /// The LengthInput setter walks this collection to refresh BitRange texts.
        /// </summary>
        public abstract ObservableCollection<IoVar> Variables { get; }

    }
}
