/*
 * Lets the user choose whether an offline axis is added in manual or motion mode, with an optional
 * resolution entry that must be valid only in motion mode. The starting mode and a licence warning
 * are both worked out once, in the constructor. The OK command saves the chosen mode as the next
 * default and sets IsOK.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using MvvmValidation;
using KsLanguage;

namespace KsTuning
{
    public class AxisModeSelectDialogVM : ValidatableViewModel
    {
        private readonly IModules _modules;
        private readonly ILicenseStore _licenseStore;
        private readonly IOpcUaConnection _opcUaConnection;
        private bool _isMotionModeSelected;
        private string _resolutionInput;
        private bool _isOK;

        public AxisModeSelectDialogVM(bool showResolutionInput, IModules modules, ILicenseStore licenseStore, IOpcUaConnection opcUaConnection)
        {
            ShowResolutionInput = showResolutionInput;
            ResolutionInput = ((uint) 0x20000).ToString();
            _modules = modules;
            _licenseStore = licenseStore;
            _opcUaConnection = opcUaConnection;

            // The mode is set before the change hook below is registered, so this first assignment
            // runs no validation.
            IsMotionModeSelected = App.SettingsManager.Settings.AddOfflineAxisAsMotionAxisByDefault;
            // Computed once, because LicenseWarning has only a getter: connection or licence
            // changes made while the dialog is open do not update it.
            LicenseWarning = GetLicenseWarningForAddingOfflineMotionAxis();

            // The resolution rule depends on the mode, so switching modes revalidates everything.
            // This makes a resolution error appear or disappear.
            this.DoWhenPropertyChanged(() => { Validator.ValidateAll(); }, nameof(IsMotionModeSelected));
            // In motion mode the parsed resolution must be non-null and between 0 and
            // int.MaxValue, both limits included; text that ResolutionInputVal turns into null
            // fails. In manual mode the rule always passes.
            Validator.AddRule(nameof(ResolutionInput), () => IsMotionModeSelected
                ? ((double?) ResolutionInputVal).AssertBetween_andNotNull(0, (double) int.MaxValue, IncludeLimit.MinAndMax)
                : new RuleResult());
            // IsOkButtonEnabled is derived from HasErrors, so every change in the error state is
            // reported as a change of the button state too.
            this.DoWhenPropertyChanged(() =>
            {
                RaisePropertyChanged(nameof(IsOkButtonEnabled));
            }, nameof(HasErrors));
        }

        public bool IsMotionModeSelected
        {
            get { return _isMotionModeSelected; }
            set
            {
                if (_isMotionModeSelected == value)
                    return;
                _isMotionModeSelected = value;
                // These properties and the visibility flags are all computed from this flag, so
                // each binding has to be told when it changes.
                RaisePropertyChanged(nameof(AxisModeSelected));
                RaisePropertyChanged(nameof(IsLicenseWarningVisible));
                RaisePropertyChanged(nameof(IsResolutionInputVisible));
                RaisePropertyChanged(nameof(OkCommand));
                RaisePropertyChanged(nameof(IsMotionModeSelected));
            }
        }

        public AxisMode AxisModeSelected
        {
            get
            {
                // False gives AxisMode.Manual, true gives AxisMode.Motion; there is no third case.
                if (!IsMotionModeSelected)
                    return AxisMode.Manual;

                return AxisMode.Motion;
            }
        }

        public bool IsLicenseWarningVisible
        {
            get { return !string.IsNullOrEmpty(LicenseWarning) && IsMotionModeSelected; }
        }

        public string LicenseWarning { get; }

        private bool ShowResolutionInput { get; }

        public bool IsResolutionInputVisible
        {
            get { return ShowResolutionInput && IsMotionModeSelected; }
        }

        public string ResolutionInput
        {
            get { return _resolutionInput; }
            set
            {
                // The same text, compared ordinal, returns early and skips revalidation.
                if (string.Equals(_resolutionInput, value, StringComparison.Ordinal))
                    return;
                _resolutionInput = value;
                RaisePropertyChanged(nameof(ResolutionInputVal));
                RaisePropertyChanged(nameof(ResolutionInput));
                // This runs after the notifications, so the rule reads the new text through
                // ResolutionInputVal.
                Validator.ValidateCaller(nameof(ResolutionInput));
            }
        }

        public uint? ResolutionInputVal
        {
            // The text is parsed again on every read; no number is stored.
            get { return ResolutionInput.ToUint(); }
        }

        public bool IsOK
        {
            get { return _isOK; }
            private set
            {
                if (_isOK == value)
                    return;
                _isOK = value;
                RaisePropertyChanged(nameof(IsOK));
            }
        }

        /// <summary>
        /// Returns null when there is no connection or a motion licence is still free. Example: 4
        /// licensed and 4 used gives ALL_AXIS_LICENSE_USED_IN_PROJ with 4; 0 licensed gives
        /// NO_MOTION_LICENSE; 3 licensed and 1 used gives null.
        /// </summary>
        private string GetLicenseWarningForAddingOfflineMotionAxis()
        {
            //If not connect to RT core , then do not show warning message.
            if (!_opcUaConnection.IsConnected)
            {
                return null;
            }

            var totalMotionAxis = _licenseStore.CurrentLicenses.MaxMotionAxisCount;
            // Counts the project's axes that are already in motion mode.
            var usedMotionAxis = _modules.Axes.Count(a => a.Axis.IsInMotionMode);
            if (totalMotionAxis > usedMotionAxis)
                return null;
            if (totalMotionAxis == 0)
                return LAN.NO_MOTION_LICENSE;
            return string.Format(LAN.ALL_AXIS_LICENSE_USED_IN_PROJ, totalMotionAxis);
        }

        public bool IsOkButtonEnabled
        {
            get { return !HasErrors; }
        }

        private RelayCommand _OkCommand;
        public RelayCommand OkCommand
        {
            get
            {
                // The command is created on first access and then reused. Running it stores the
                // current mode as the default for the next dialog before it flags IsOK.
                return _OkCommand ?? (_OkCommand = new RelayCommand(() =>
                {
                    App.SettingsManager.Settings.AddOfflineAxisAsMotionAxisByDefault = IsMotionModeSelected;
                    IsOK = true;
                }));
            }
        }
    }
}
