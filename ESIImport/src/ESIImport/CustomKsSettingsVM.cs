/*
 * Edits a device's custom settings through text inputs. The constructor builds one Setting per
 * editable value with its validation rule, seeds each Setting from the KSDeviceInfo, and binds it
 * to a string Input property with a callback that writes the new value back into that same device
 * object. Boolean flags skip this layer: they read and write the device directly and raise change
 * notification only when the value really changes. The rules for the resolution and over-travel
 * offset fields read IsDriveInfo.IsDrive each time they run, so those fields are checked only
 * while the device is treated as a drive.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;
using Action = System.Action;
using System.Collections.Concurrent;

namespace ESIImport
{ 
    public class CustomKsSettingsVM : InputErrorRevertableVM
    {
        /// <summary>
        /// Every binding callback and boolean property writes into this one instance, which the
        /// caller passes in.
        /// </summary>
        private readonly KSDeviceInfo _device;

        public CustomKsSettingsVM(KSDeviceInfo device, IIsDriveInfo isDriveInfo)
        {
            IsDriveInfo = isDriveInfo;
            _device = device;

            // The display name must be non-empty and at most 64 characters long. It is held as a
            // KString, so the binding below stores its .Value.
            DisplayName = Setting<KString>.CreateStringSetting("DisplayName", input => RuleResultHelper.AssertStringIsNotEmptyAndNotExceedMaxLength(input, 64));
            // Both cycle-time fields take a number from 1 to 10000 with both ends included. So 0
            // and 10001 are rejected, 1 and 10000 pass, and input that converts to null fails the
            // not-null part of the check.
            MinimumCycleTime = Setting<int>.CreateIntSetting("MinimumCycleTime", input => RuleResultHelper.AssertBetween_andNotNull(input?.ToInt(), 1, 10000, IncludeLimit.MinAndMax));
            CycleTimeInterval = Setting<int>.CreateIntSetting("CycleTimeInterval", input => RuleResultHelper.AssertBetween_andNotNull(input?.ToInt(), 1, 10000, IncludeLimit.MinAndMax));
            // For a non-drive device the rule returns an empty RuleResult, which carries no error,
            // so any text passes. For a drive the lower bound 0 is excluded by IncludeLimit.None
            // and there is no upper bound, so 0 fails and any larger number passes.
            DefaultResolution = Setting<int>.CreateIntSetting("DefaultResolution", input =>
            {
                if (!IsDriveInfo.IsDrive)
                {
                    return new RuleResult();
                }

                return RuleResultHelper.AssertBetween_andNotNull(input?.ToInt(), 0, null, IncludeLimit.None);
            });


            // Index and sub-index are entered as hex and held as uint. The hex check runs only for
            // drives; otherwise the empty RuleResult lets any text through.
            ResolutionObjectIndex = Setting<uint>.CreateHexUintSetting("ResolutionObjectIndex", input => IsDriveInfo.IsDrive ? RuleResultHelper.AssertUintHex(input) : new RuleResult());
            ResolutionObjectSubIndex = Setting<uint>.CreateHexUintSetting("ResolutionObjectSubIndex", input => IsDriveInfo.IsDrive ? RuleResultHelper.AssertUintHex(input) : new RuleResult());

            // This uses the same drive-only pattern with a range of 0 to 10000 inclusive.
            ResolutionObjectLength = Setting<int>.CreateIntSetting("ResolutionObjectLength", input =>
            {
                if (!IsDriveInfo.IsDrive)
                {
                    return new RuleResult();
                }

                return RuleResultHelper.AssertBetween_andNotNull(input?.ToInt(), 0, 10000, IncludeLimit.MinAndMax);
            });

            // Both offset fields use this rule. It applies only to drives and accepts 0 through
            // 10000 inclusive, so -1 or 10001 is flagged.
            PotOffset = Setting<int>.CreateIntSetting("PotOffset", input =>
            {
                if (!IsDriveInfo.IsDrive)
                {
                    return new RuleResult();
                }

                return RuleResultHelper.AssertBetween_andNotNull(input?.ToInt(), 0, 10000, IncludeLimit.MinAndMax);
            });

            NotOffset = Setting<int>.CreateIntSetting("NotOffset", input =>
            {
                if (!IsDriveInfo.IsDrive)
                {
                    return new RuleResult();
                }

                return RuleResultHelper.AssertBetween_andNotNull(input?.ToInt(), 0, 10000, IncludeLimit.MinAndMax);
            });

            // Each Setting is seeded from the device's current value before it is bound below, so
            // the bindings start from what the device already holds.
            DisplayName.SetConfigAndInput(new KString { Value = _device.DisplayName });
            MinimumCycleTime.SetConfigAndInput(_device.MinimumCycleTime);
            CycleTimeInterval.SetConfigAndInput(_device.CycleTimeInterval);
            DefaultResolution.SetConfigAndInput(_device.DefaultResolution);

            ResolutionObjectIndex.SetConfigAndInput(_device.ResolutionObjectIndex);
            ResolutionObjectSubIndex.SetConfigAndInput(_device.ResolutionObjectSubIndex);
            ResolutionObjectLength.SetConfigAndInput(_device.ResolutionObjectBitLen);

            PotOffset.SetConfigAndInput(_device.PotOffset);
            NotOffset.SetConfigAndInput(_device.NotOffset);

            // Each binding pairs a Setting with the name of its string Input property and a
            // callback that writes the typed value into _device. Because the names come from
            // nameof, renaming a property keeps them in step.
            BindSetting(DisplayName, nameof(DisplayNameInput), newValue => _device.DisplayName = newValue.Value);
            BindSetting(MinimumCycleTime, nameof(MinimumCycleTimeInput), newValue => _device.MinimumCycleTime = newValue);
            BindSetting(CycleTimeInterval, nameof(CycleTimeIntervalInput), newValue => _device.CycleTimeInterval = newValue);
            BindSetting(DefaultResolution, nameof(DefaultResolutionInput), newValue => _device.DefaultResolution = newValue);

            BindSetting(ResolutionObjectIndex, nameof(ResolutionObjectIndexInput), newValue => _device.ResolutionObjectIndex = newValue);
            BindSetting(ResolutionObjectSubIndex, nameof(ResolutionObjectSubIndexInput), newValue => _device.ResolutionObjectSubIndex = newValue);
            // The length setting writes to the device's ResolutionObjectBitLen, not to a property
            // of the same name.
            BindSetting(ResolutionObjectLength, nameof(ResolutionObjectLengthInput), newValue => _device.ResolutionObjectBitLen = newValue);

            BindSetting(PotOffset, nameof(PotOffsetInput), newValue => _device.PotOffset = newValue);
            BindSetting(NotOffset, nameof(NotOffsetInput), newValue => _device.NotOffset = newValue);

            // This runs last because the get-only Setting properties stay null until the lines
            // above assign them.
            Settings = TextSettingsOwnerHelper.GetSettings(this);
        }

        public IIsDriveInfo IsDriveInfo { get; }
        public Setting<KString> DisplayName { get; }
        /// <summary>
        /// Each Input property holds raw text. The ordinal comparison means a change in letter case
        /// alone still counts as new and notifies, while identical text raises nothing.
        /// </summary>
        private string _displayNameInput; public string DisplayNameInput { get => _displayNameInput; set { if (string.Equals(_displayNameInput, value, StringComparison.Ordinal)) return; _displayNameInput = value; RaisePropertyChanged(nameof(DisplayNameInput)); } }
        public Setting<int> MinimumCycleTime { get; }
        private string _minimumCycleTimeInput; public string MinimumCycleTimeInput { get => _minimumCycleTimeInput; set { if (string.Equals(_minimumCycleTimeInput, value, StringComparison.Ordinal)) return; _minimumCycleTimeInput = value; RaisePropertyChanged(nameof(MinimumCycleTimeInput)); } }
        public Setting<int> CycleTimeInterval { get; }
        private string _cycleTimeIntervalInput; public string CycleTimeIntervalInput { get => _cycleTimeIntervalInput; set { if (string.Equals(_cycleTimeIntervalInput, value, StringComparison.Ordinal)) return; _cycleTimeIntervalInput = value; RaisePropertyChanged(nameof(CycleTimeIntervalInput)); } }
        public Setting<int> DefaultResolution { get; }
        private string _defaultResolutionInput; public string DefaultResolutionInput { get => _defaultResolutionInput; set { if (string.Equals(_defaultResolutionInput, value, StringComparison.Ordinal)) return; _defaultResolutionInput = value; RaisePropertyChanged(nameof(DefaultResolutionInput)); } }

        /// <summary>
        /// There is no backing field, so the guard compares against the device's stored flag. An
        /// unchanged value neither writes nor notifies.
        /// </summary>
        public bool IsResolutionObjectSupported { get => _device.IsResolutionObjectSupported; set { if (IsResolutionObjectSupported == value) { return; } _device.IsResolutionObjectSupported = value; RaisePropertyChanged(nameof(IsResolutionObjectSupported)); } }
        public Setting<uint> ResolutionObjectIndex { get; }
        private string _resolutionObjectIndexInput; public string ResolutionObjectIndexInput { get => _resolutionObjectIndexInput; set { if (string.Equals(_resolutionObjectIndexInput, value, StringComparison.Ordinal)) return; _resolutionObjectIndexInput = value; RaisePropertyChanged(nameof(ResolutionObjectIndexInput)); } }
        public Setting<uint> ResolutionObjectSubIndex { get; }
        private string _resolutionObjectSubIndexInput; public string ResolutionObjectSubIndexInput { get => _resolutionObjectSubIndexInput; set { if (string.Equals(_resolutionObjectSubIndexInput, value, StringComparison.Ordinal)) return; _resolutionObjectSubIndexInput = value; RaisePropertyChanged(nameof(ResolutionObjectSubIndexInput)); } }
        public Setting<int> ResolutionObjectLength { get; }
        private string _resolutionObjectLengthInput; public string ResolutionObjectLengthInput { get => _resolutionObjectLengthInput; set { if (string.Equals(_resolutionObjectLengthInput, value, StringComparison.Ordinal)) return; _resolutionObjectLengthInput = value; RaisePropertyChanged(nameof(ResolutionObjectLengthInput)); } }

        public Setting<int> PotOffset { get; }
        private string _potOffsetInput; public string PotOffsetInput { get => _potOffsetInput; set { if (string.Equals(_potOffsetInput, value, StringComparison.Ordinal)) return; _potOffsetInput = value; RaisePropertyChanged(nameof(PotOffsetInput)); } }
        public Setting<int> NotOffset { get; }
        private string _notOffsetInput; public string NotOffsetInput { get => _notOffsetInput; set { if (string.Equals(_notOffsetInput, value, StringComparison.Ordinal)) return; _notOffsetInput = value; RaisePropertyChanged(nameof(NotOffsetInput)); } }

        public bool IsPositiveOverTravelSupported { get => _device.IsPositiveOverTravelSupported; set { if (IsPositiveOverTravelSupported == value) { return; } _device.IsPositiveOverTravelSupported = value; RaisePropertyChanged(nameof(IsPositiveOverTravelSupported)); } }
        public bool IsNegativeOverTravelSupported { get => _device.IsNegativeOverTravelSupported; set { if (IsNegativeOverTravelSupported == value) { return; } _device.IsNegativeOverTravelSupported = value; RaisePropertyChanged(nameof(IsNegativeOverTravelSupported)); } }
        /// <summary>
        /// The inverted-signal properties map onto the device's IsPotInverted and IsNotInverted
        /// flags, which have different names.
        /// </summary>
        public bool IsPositiveOverTravelSignalsInverted { get => _device.IsPotInverted; set { if (IsPositiveOverTravelSignalsInverted == value) { return; } _device.IsPotInverted = value; RaisePropertyChanged(nameof(IsPositiveOverTravelSignalsInverted)); } }
        public bool IsNegativeOverTravelSignalsInverted { get => _device.IsNotInverted; set { if (IsNegativeOverTravelSignalsInverted == value) { return; } _device.IsNotInverted = value; RaisePropertyChanged(nameof(IsNegativeOverTravelSignalsInverted)); } }
    }
}
