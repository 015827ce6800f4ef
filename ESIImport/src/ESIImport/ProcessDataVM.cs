/*
 * View model for a device's process data settings. It mirrors drive and slot facts from
 * IIsDriveInfo and SlotsModel. It also edits the drive channel count and the index and PDO
 * increments as text inputs that are validated and written back to SlotsModel. Sync keeps three
 * cache properties in step with the models, and their setters re-raise the derived flags
 * IsMultiChannelDrive, IsMdpIO and IsMultiChannelDriveOrMdpIO. Those flags decide whether hex
 * increment input is checked, and for a multi-channel drive they replace zero increments with
 * defaults. The mapping and common PDO view models are only held and exposed.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using MvvmValidation;

namespace ESIImport
{
    public class ProcessDataVM : InputErrorRevertableVM
    {
        private readonly IIsDriveInfo _isDriveInfo;
        private readonly SlotsModel _slotsModel;
        /// <summary>
        /// Each cache field is written through its property, which Sync drives from the source
        /// model, so the derived flags are re-raised on every change.
        /// </summary>
        private bool _isDrive;
        private bool _isModularDeviceProfileCache;
        private int _driveChannelCountCache;
        private string _driveChannelsInput;
        private string _indexIncrementInput;
        private string _pdoIncrementInput;

        public ProcessDataVM(
            IIsDriveInfo isDriveInfo,
            SlotsModel slotsModel,
            PdoCommonVM pdoCommonVM,
            IoMappingVM inputMapping,
            IoMappingVM outputMapping)
        {
            _isDriveInfo = isDriveInfo;
            _slotsModel = slotsModel;
            PdoCommonVM = pdoCommonVM;
            InputMappingVM = inputMapping;
            OutputMappingVM = outputMapping;

            // Each call ties the named property here to the model property, so the setter below
            // runs and raises the dependent flags.
            this.Sync(nameof(IsDrive), _isDriveInfo, nameof(IIsDriveInfo.IsDrive));
            this.Sync(nameof(IsModularDeviceProfileCache), _slotsModel, nameof(SlotsModel.IsModularDeviceProfile));
            this.Sync(nameof(DriveChannelCountCache), _slotsModel, nameof(SlotsModel.DriveChannelCount));

            // Rejects text that does not give a number from 0 to 1000 with both ends included: 0
            // and 1000 pass, 1001 fails.
            Func<string, RuleResult> assertDriveChannelCountIsBetween0and1000 = input =>
            {
                var value = input.ToInt();
                return ((double?)value).AssertBetween_andNotNull(0, 1000, IncludeLimit.MinAndMax);
            };
            DriveChannelCount = Setting<int>.CreateIntSetting("DriveChannelCount", assertDriveChannelCountIsBetween0and1000);

            // The flag is read each time validation runs, so the hex check applies only while the
            // device is a multi-channel drive or an MDP IO. Otherwise an empty RuleResult is
            // returned and no error is reported.
            Func<string, RuleResult> assertInputHex = input => IsMultiChannelDriveOrMdpIO
                ? RuleResultHelper.AssertUintHex(input)
                : new RuleResult();

            IndexIncrement = Setting<uint>.CreateHexUintSetting("IndexIncrement", assertInputHex);
            PDOIncrement = Setting<uint>.CreateHexUintSetting("PDOIncrement", assertInputHex);

            // Seeds each setting from the current SlotsModel values before it is bound.
            DriveChannelCount.SetConfigAndInput(slotsModel.DriveChannelCount);
            IndexIncrement.SetConfigAndInput(slotsModel.IndexIncrement);
            PDOIncrement.SetConfigAndInput(slotsModel.PDOIncrement);

            // Each binding links a setting to its text input property and hands new values to the
            // callback, which writes them into SlotsModel.
            BindSetting(DriveChannelCount, nameof(DriveChannelsInput), newValue =>
            {
                slotsModel.DriveChannelCount = newValue;
            });

            BindSetting(IndexIncrement, nameof(IndexIncrementInput), newValue =>
            {
                slotsModel.IndexIncrement = newValue;
            });

            BindSetting(PDOIncrement, nameof(PDOIncrementInput), newValue =>
            {
                slotsModel.PDOIncrement = newValue;
            });

            // Runs whenever IsMultiChannelDrive is raised. That happens on every change of IsDrive
            // or the channel count, even when the flag keeps its value, so the check inside is
            // needed. For example, when a drive's count goes from 1 to 2 and both inputs read as
            // zero in UI hex text, they become 2048 and 16; nonzero inputs are kept.
            this.DoWhenPropertyChanged(() =>
            {
                if (IsMultiChannelDrive)
                {
                    if (IndexIncrementInput == 0.ToUiHexText()) IndexIncrementInput = 2048.ToUiHexText();
                    if (PDOIncrementInput == 0.ToUiHexText()) PDOIncrementInput = 16.ToUiHexText();
                }
            }, nameof(IsMultiChannelDrive));

            // Called last, once all three settings exist and are bound.
            Settings = TextSettingsOwnerHelper.GetSettings(this);
        }

        public bool IsDrive
        {
            get { return _isDrive; }
            // Raises the derived flags before IsDrive itself, so the IsMultiChannelDrive handler
            // in the constructor runs as soon as the drive state flips.
            private set
            {
                if (_isDrive == value) return;
                _isDrive = value;
                RaisePropertyChanged(nameof(IsMultiChannelDrive));
                RaisePropertyChanged(nameof(IsMultiChannelDriveOrMdpIO));
                RaisePropertyChanged(nameof(IsMdpIO));
                RaisePropertyChanged(nameof(IsDrive));
            }
        }

        private bool IsModularDeviceProfileCache
        {
            get { return _isModularDeviceProfileCache; }
            set
            {
                if (_isModularDeviceProfileCache == value) return;
                _isModularDeviceProfileCache = value;

                RaisePropertyChanged(nameof(IsMdpIO));
                RaisePropertyChanged(nameof(IsMultiChannelDriveOrMdpIO));
                RaisePropertyChanged(nameof(IsModularDeviceProfileCache));
            }
        }

        public int DriveChannelCountCache
        {
            get { return _driveChannelCountCache; }
            set
            {
                if (_driveChannelCountCache == value) return;
                _driveChannelCountCache = value;

                RaisePropertyChanged(nameof(IsMultiChannelDrive));
                RaisePropertyChanged(nameof(IsMultiChannelDriveOrMdpIO));
                RaisePropertyChanged(nameof(DriveChannelCountCache));
            }
        }

        public PdoCommonVM PdoCommonVM { get; }
        public IoMappingVM InputMappingVM { get; }
        public IoMappingVM OutputMappingVM { get; }

        public bool IsMultiChannelDriveOrMdpIO => IsMultiChannelDrive || IsMdpIO;

        /// <summary>
        /// True only for a drive with more than one channel: a count of 2 gives true, and a count
        /// of 1 or 0 gives false.
        /// </summary>
        private bool IsMultiChannelDrive
        {
            get { return IsDrive && (DriveChannelCountCache > 1); }
        }

        /// <summary>
        /// Can never be true together with IsMultiChannelDrive, because one needs !IsDrive and the
        /// other needs IsDrive.
        /// </summary>
        private bool IsMdpIO
        {
            get { return  !IsDrive &&  IsModularDeviceProfileCache; }
        }

        public Setting<int> DriveChannelCount { get; }
        public string DriveChannelsInput
        {
            get { return _driveChannelsInput; }
            set
            {
                // Only an exact ordinal match skips the notification, so text differing only in
                // letter case still counts as a change.
                if (String.Equals(_driveChannelsInput, value, StringComparison.Ordinal))
                    return;
                _driveChannelsInput = value;
                RaisePropertyChanged(nameof(DriveChannelsInput));
            }
        }

        public Setting<uint> IndexIncrement { get; }
        public string IndexIncrementInput
        {
            get { return _indexIncrementInput; }
            set
            {
                if (String.Equals(_indexIncrementInput, value, StringComparison.Ordinal))
                    return;
                _indexIncrementInput = value;
                RaisePropertyChanged(nameof(IndexIncrementInput));
            }
        }

        public Setting<uint> PDOIncrement { get; }
        public string PDOIncrementInput
        {
            get { return _pdoIncrementInput; }
            set
            {
                if (String.Equals(_pdoIncrementInput, value, StringComparison.Ordinal))
                    return;
                _pdoIncrementInput = value;
                RaisePropertyChanged(nameof(PDOIncrementInput));
            }
        }
    }
}
