/*
 * View model for the recording panel. It validates the x-axis duration and trigger text, keeps the
 * trigger-channel list in step with deleted channels, and turns the record toggle into logger
 * calls. Setting IsRecordModeSelected to true runs startLog, which does one continuous LogAndDraw,
 * one trigger capture or repeated trigger captures. Setting it false calls stopLog, and so does
 * startLog when the capture ends. When the link stops, recording is forced off. When the link
 * starts, channels that no longer match the connected slaves are dropped and validation runs
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using log4net;
using MvvmValidation;
using static RennoLix.KINGSTAR.AppCore.StringExtensions;

namespace RennoLix.KINGSTAR.Scope {
    public class RecorderVM : ValidatableViewModelBase, IRecorderVM {
        private static readonly ILog _logger = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IYAxesManager _yAxesManager;
        private readonly IKsModel _ksModel;
        private readonly IKLogger _klogger;
        private readonly IChannelsOwner _manager;
        /// <summary>
        /// Upper bound in seconds for the x-axis duration when the cycle time is 125 or less; the
        /// next constant applies above 125 and when the cycle time is unknown.
        /// </summary>
        public static readonly int DURATION_LIMIT_FOR_UNDER_125_CYCLE_TIME = 60;
        public static readonly int DURATION_LIMIT_FOR_ABOVE_125_CYCLE_TIME = 120; 

        private bool _hasYAxes;
        private bool _isRecordModeSelected;
        private bool _repeatTrigger;
        private bool _isRepeatTriggerChecked;
        private bool _isTriggerModeChecked;
        private bool _isRisingTriggerSelected = true;
        private string _xAxisSecondsInput;
        private string _triggerValueInput;
        private BindingItem? _selectedTriggerChannel;
        private IEnumerable<BindingItem> _availabeTriggerChannels = new List<BindingItem>();
        private bool _isTriggerLineVisible;

        public RecorderVM(IKsModel ksModel, IKLogger klogger, IChannelsOwner manager, IYAxesManager yAxesManager) {
            _ksModel = ksModel;
            _klogger = klogger;
            _manager = manager;
            _yAxesManager = yAxesManager;
            XAxisSecondsInput = 10.ToString();
            TriggerValueInput = 0.ToString();

            // The allowed range depends on the model's cycle time, with both limits included. With
            // 125 the input must be 1 to 60, and with 250 or no cycle time it must be 1 to 120.
            // Text that is not an integer gives a null value and fails the not-null check.
            Validator.AddRule("XAxisSecondsInput",
                              () => {

                                  if (ksModel.CycleTime == null)
                                  {
                                      return RuleResultHelper.AssertBetween_andNotNull(
                                          XAxisSecondsInputVal,
                                          1,
                                          DURATION_LIMIT_FOR_ABOVE_125_CYCLE_TIME,
                                          IncludeLimit.MinAndMax);

                                  }
                                  if (_ksModel.CycleTime <= 125)
                                  {
                                      return RuleResultHelper.AssertBetween_andNotNull(
                                          XAxisSecondsInputVal,
                                          1,
                                          DURATION_LIMIT_FOR_UNDER_125_CYCLE_TIME,
                                          IncludeLimit.MinAndMax);
                                  }
            
                                  return RuleResultHelper.AssertBetween_andNotNull(
                                      XAxisSecondsInputVal,
                                      1,
                                      DURATION_LIMIT_FOR_ABOVE_125_CYCLE_TIME,
                                      IncludeLimit.MinAndMax);
                              });

            // The text must be present and must parse as a number.
            Validator.AddRule("TriggerValueInput",
                              () => RuleResultHelper.AssertNotNullOrEmpty(TriggerValueInputVal == null ? null : TriggerValueInput));

            // HasYAxes follows the axis count, so the record and export buttons update when axes
            // are added or removed.
            _ksModel.PropertyChanged += KsModel_PropertyChanged;
            _yAxesManager.YAxes.CollectionChanged += (s, e) => { HasYAxes = _yAxesManager.YAxes.Count > 0; };

            // Fills the trigger list once at start; after that it is rebuilt whenever a channel
            // changes IsDeleted.
            updateTriggerChannels();

            // Only channels already in the collection at construction time get this handler.
            foreach (var channel in _manager.Channels) {
                channel.PropertyChanged += (s, e) => {
                                               if (e.PropertyName == nameof(Channel.IsDeleted)) {
                                                   updateTriggerChannels();
                                               }
                                           };
            }
        }

        private void updateTriggerChannels() {
            // Keeps the user's choice across rebuilds. The old selection is matched by Value; if
            // it is gone, the first remaining channel is taken, and if none remain, nothing is
            // selected. For example, with channels 1, 2 and 3 and channel 3 selected, deleting 3
            // selects 1, while deleting 2 keeps 3.
            var selectedBackup = SelectedTriggerChannel;
            // This stays a deferred query, so each enumeration re-reads the channels and calls
            // ToBindingItem again. Being a new object, it never equals the previous value, so the
            // change notification is raised on every call.
            AvailabeTriggerChannels = _manager.Channels.Where(d => !d.IsDeleted).Select(d => d.ToBindingItem());
            var selectableTriggerChannels = AvailabeTriggerChannels.Where(d => d.Value == selectedBackup?.Value);
            if (selectableTriggerChannels.Count() > 0) {
                SelectedTriggerChannel = selectableTriggerChannels.First();
            }
            else if (AvailabeTriggerChannels.Count() > 0) {
                SelectedTriggerChannel = AvailabeTriggerChannels.First();
            }
            else {
                SelectedTriggerChannel = null;
            }
            // The trigger line is shown only while some channel is selected.
            IsTriggerLineVisible = SelectedTriggerChannel != null;
        }

        private void KsModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case nameof(_ksModel.IsEcatLinkStarted):
                    // if EcatLink is not Start then Recording not allowed
                    if (_ksModel.IsEcatLinkStarted) {
                        // Channels are checked against the newly connected slaves first.
                        // Validation then runs again because the x-axis rule reads the model's
                        // cycle time.
                        removeNonExistsDeviceChannels();
                        // when EcatLink start, need to update Validator
                        Validator.ValidateAll();
                    }
                    // EcatLink not start
                    else {
                        // Going through the property setter also calls stopLog, which ends any
                        // running capture.
                        IsRecordModeSelected = false;
                    }
                    // Both of these states read IsEcatLinkStarted, so they are re-raised whether
                    // the link started or stopped.
                    RaisePropertyChanged(nameof(IsRecordButtonEnabled));
                    RaisePropertyChanged(nameof(IsEditingChannelsAllowed));
                    break;
            }
        }

        private void removeNonExistsDeviceChannels() {
            var removedNames = new List<Channel>();
            // Channels without slave information are kept. A live channel is collected only when
            // the model now reports a different slave at the same axis flag and index.
            foreach (var channel in _manager.Channels.Where(d => !d.IsDeleted)) {
                if (channel.SlaveInfo == null) {
                    continue;
                }

                var targetSlave = _ksModel.GetSlaveInfo(channel.SlaveInfo.Value.IsAxis, channel.SlaveInfo.Value.Index);
                if (!channel.SlaveInfo.Value.IsTheSameSlaveWith(targetSlave)) {
                    removedNames.Add(channel);
                }
            }
            if (removedNames.Count > 0) {
                // The user sees the ids of the channels, joined with " ,", before they are marked
                // deleted.
                var showMessage = string.Format(LAN.CHANNELS_ARE_DIFFERENT_FROM_THE_CONNECTED_DEVICES_AND_WILL_BE_REMOVED,
                                                string.Join(" ,",removedNames.Select(d => d.Id.ToString()).ToArray()));
                KMessageBox.Show(WindowLocator.MainWindow,showMessage);   
            }

            foreach (var name in removedNames) {
                // Setting IsDeleted fires the channel's handler from the constructor, which
                // rebuilds the trigger list.
                name.IsDeleted = true;
            }
        }


        public bool HasYAxes {
            get { return _hasYAxes; }
            private set {
                if (_hasYAxes == value) {
                    return;
                }
                _hasYAxes = value;
                // The record and export states read HasYAxes, so they are re-raised with it; an
                // unchanged value raises nothing.
                RaisePropertyChanged(nameof(IsRecordButtonEnabled));
                RaisePropertyChanged(nameof(IsExportDataEnabled));
                RaisePropertyChanged(nameof(HasYAxes));
            }
        }

        /// <summary>
        /// Recording needs a running link, at least one Y axis and no validation errors;
        /// RaiseValidationDepedentPropertiesChanged re-raises this when errors change.
        /// </summary>
        public bool IsRecordButtonEnabled => _ksModel.IsEcatLinkStarted && HasYAxes && !HasErrors;

        public bool IsExportDataEnabled => HasYAxes && !IsRecordModeSelected;

        public bool IsRecordModeSelected {
            get { return _isRecordModeSelected; }
            set {
                if (_isRecordModeSelected == value) {
                    return;
                }
                _isRecordModeSelected = value;
                RaisePropertyChanged(nameof(IsExportDataEnabled));
                RaisePropertyChanged(nameof(IsEditingChannelsAllowed));
                RaisePropertyChanged(nameof(IsRecordModeSelected));
                // This setter is the place where logging starts and stops. startLog sets the flag
                // back to false when it ends, which re-enters here and calls stopLog.
                if (_isRecordModeSelected) {
                    startLog();
                }
                else {
                    stopLog();
                }
            }
        }

        /// <summary>
        /// Callers cannot await this method. Every exception is caught here, shown to the user and
        /// logged, and the record flag is cleared once the capture ends, whether it succeeded or
        /// failed.
        /// </summary>
        private async void startLog() {
            if (_klogger == null) {
                return;
            }
            try {
                // continuous
                if (!IsTriggerModeChecked) {
                    await continuousDraw();
                }
                // trigger
                else {
                    if (IsRepeatTriggerChecked)
                    {
                        // The first capture clears the chart and later captures draw onto it. The
                        // loop runs until stopLog clears _repeatTrigger, and the flag is checked
                        // only after each capture completes.
                        _repeatTrigger = true;
                        await triggerDraw(true);
                        while (_repeatTrigger)
                        {
                            await triggerDraw(false);
                        }
                    }
                    else
                    {
                        await triggerDraw(true);
                    }

                }
            }
            catch (KsException e) {
                KMessageBox.Show(WindowLocator.MainWindow, e.Error.ToTranslationWithOriginalValue());
                _logger.Error(e.ToString());
            }
            catch (Exception e) {
                KMessageBox.Show(WindowLocator.MainWindow, e.ToString());
                _logger.Error(e.ToString());
            }
            IsRecordModeSelected = false;
        }

        private void stopLog() {
            _repeatTrigger = false;
            // Tells the logger to stop its running capture; clearing _repeatTrigger alone would
            // only prevent the next repeat.
            _klogger.SetContinueLogFlagToFalse();
        }

        private async Task continuousDraw() {
            // Continuous mode uses a log duration of 0, while the x-axis width comes from the
            // input. A .Value read throws when the cycle time or parsed input is null, and
            // startLog's catch reports that.
            var param = new ScopeLogParams {
                Channels = _manager.Channels.ToList(),
                ClearChartBeforeLog = true,
                LogDurationSeconds = 0,
                CycleTimeMicrosecond = _ksModel.CycleTime.Value,
                XAxisSeconds = XAxisSecondsInputVal.Value
            };
            await _klogger.LogAndDraw(param);
        }

        private async Task triggerDraw(bool clearChartBeforeLog) {
            // Without a Channel to trigger on, nothing is captured and the method returns after
            // the KDebugger call.
            if (SelectedTriggerChannelValue == null) {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }
            // Rising maps to logging above the trigger value and falling to logging below it. The
            // capture lasts as long as the axis shows, so an input of "10" gives a 10-second
            // capture on a 10-second axis.
            var param = new ScopeLogParams {
                Channels = _manager.Channels.ToList(),
                TriggerChannel = SelectedTriggerChannelValue,
                TriggerValue = TriggerValueInputVal,
                TriggerType = IsRisingTriggerSelected ? KsLogTriggerType.logAboveLimit : KsLogTriggerType.logBelowLimit,
                ClearChartBeforeLog = clearChartBeforeLog,
                LogDurationSeconds = XAxisSecondsInputVal.Value,
                CycleTimeMicrosecond = _ksModel.CycleTime.Value,
                XAxisSeconds = XAxisSecondsInputVal.Value
            };
            await _klogger.LogAndDraw(param);
        }

        public bool IsTriggerModeChecked {
            get { return _isTriggerModeChecked; }
            set {
                if (_isTriggerModeChecked == value) {
                    return;
                }
                _isTriggerModeChecked = value;
                RaisePropertyChanged(nameof(IsTriggerModeChecked));
                // TriggerValueInput should be filled with 0 if empty or not a number
                if (!_isTriggerModeChecked && (string.IsNullOrEmpty(TriggerValueInput) || TriggerValueInputVal == null)) {
                    TriggerValueInput = 0.ToString();
                }
            }
        }

        public bool IsRepeatTriggerChecked
        {
            get { return _isRepeatTriggerChecked; }
            set
            {
                if (_isRepeatTriggerChecked == value)
                {
                    return;
                }
                _isRepeatTriggerChecked = value;
                RaisePropertyChanged(nameof(IsRepeatTriggerChecked));
            }
        }

        public bool IsRisingTriggerSelected {
            get { return _isRisingTriggerSelected; }
            set {
                if (_isRisingTriggerSelected == value) {
                    return;
                }
                _isRisingTriggerSelected = value;
                RaisePropertyChanged(nameof(IsRisingTriggerSelected));
            }
        }

        public string XAxisSecondsInput {
            get { return _xAxisSecondsInput; }
            set {
                if (string.Equals(_xAxisSecondsInput, value)) {
                    return;
                }
                _xAxisSecondsInput = value;
                RaisePropertyChanged(nameof(XAxisSecondsInputVal));
                RaisePropertyChanged(nameof(XAxisSecondsInput));
                // The parsed value and the text are both raised first, then the rule registered
                // under this name is re-run.
                Validator.ValidateCaller(nameof(XAxisSecondsInput));
            }
        }

        /// <summary>
        /// A null result is what the x-axis rule rejects.
        /// </summary>
        private int? XAxisSecondsInputVal => XAxisSecondsInput.ToInt();

        public string TriggerValueInput {
            get { return _triggerValueInput; }
            set {
                if (string.Equals(_triggerValueInput, value)) {
                    return;
                }
                _triggerValueInput = value;
                RaisePropertyChanged(nameof(TriggerValueInputVal));
                RaisePropertyChanged(nameof(TriggerValueInput));
                Validator.ValidateCaller(nameof(TriggerValueInput));
            }
        }

        public double? TriggerValueInputVal {
            get { return TriggerValueInput.ToDouble(); }
            set {
                if (Equals(TriggerValueInputVal, value)) return;
                // Writing null stores an empty string, since a null double? formats as empty, and
                // the text setter then runs validation.
                TriggerValueInput = value.ToString();
                RaisePropertyChanged(nameof(TriggerValueInputVal));
            }
        }

        /// <summary>
        /// Channels can be edited only while the link runs and no recording is in progress.
        /// </summary>
        public bool IsEditingChannelsAllowed => _ksModel.IsEcatLinkStarted && !IsRecordModeSelected;

        public IEnumerable<BindingItem> AvailabeTriggerChannels {
            get { return _availabeTriggerChannels; }
            set {
                if (Equals(_availabeTriggerChannels, value)) {
                    return;
                }
                _availabeTriggerChannels = value;
                RaisePropertyChanged(nameof(AvailabeTriggerChannels));
            }
        }

        public BindingItem? SelectedTriggerChannel {
            get { return _selectedTriggerChannel; }
            set {
                // Two empty selections count as equal; otherwise Nullable Equals compares the
                // stored items, so only a real change raises the notification.
                if (!_selectedTriggerChannel.HasValue && !value.HasValue) {
                    return;
                }
                if (_selectedTriggerChannel.Equals(value)) {
                    return;
                }
                _selectedTriggerChannel = value;
                RaisePropertyChanged(nameof(SelectedTriggerChannel));
            }
        }

        /// <summary>
        /// Reading Value on the nullable throws when nothing is selected; the result is null when
        /// the item's value is not a Channel.
        /// </summary>
        private Channel SelectedTriggerChannelValue => SelectedTriggerChannel.Value.Value as Channel;

        public bool IsTriggerLineVisible {
            get { return _isTriggerLineVisible; }
            private set {
                if (_isTriggerLineVisible == value) {
                    return;
                }
                _isTriggerLineVisible = value;
                RaisePropertyChanged(nameof(IsTriggerLineVisible));
            }
        }

        /// <summary>
        /// Called when validation results change, so the record button picks up the new HasErrors
        /// value.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged() {
            RaisePropertyChanged(nameof(IsRecordButtonEnabled));
        }
    }
}
