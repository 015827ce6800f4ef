/*
 * A view model for an axis's motion-profile settings. The constructor hands each MotionUI setting,
 * paired with the name of a string input property or the profile-type selection, to the base
 * class's binding helpers. When the user picks a new profile type, a handler on the view model's
 * own PropertyChanged overwrites acceleration, deceleration, jerk and jolt with suggested values
 * from the axis config. It flags those four as reset so a warning shows, and displays a toast. Two
 * boolean guards keep that handler from reacting to its own writes or to selections loaded from
 * the setting. Unit labels follow the selected type and Axis.UnitConversion.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace KsTuning
{
    public class MotionVM : ValidatableViewModel
    {
        /// <summary>
        /// Passed to each DefaultMotionParameters call when the user changes the profile type.
        /// </summary>
        private readonly IAxisConfig _axisConfig;
        private readonly IToastMessageShower _toastMessageShower;
        /// <summary>
        /// True while the handler writes the suggested values and reset flags. Those writes raise
        /// PropertyChanged again, re-entering the handler, which then returns at once instead of
        /// clearing the reset flags it just set.
        /// </summary>
        bool _isResetingAfterTypeChanged = false;
        /// <summary>
        /// True while SelectedProfileType is assigned from the setting side, so applying a stored
        /// type neither overwrites the four inputs nor shows the toast.
        /// </summary>
        bool _isTypeChangedFromSettingChanged = false;

        public MotionVM(IAxisModel axis, MotionUI motionUI, IAxisConfig axisConfig, IToastMessageShower toastMessageShower)
        {
            Axis = axis;
            MotionUI = motionUI;
            _axisConfig = axisConfig;
            _toastMessageShower = toastMessageShower;

            // The first lambda wraps the selected value as McProfileType, or gives null when
            // nothing is selected. The second maps a setting value back to the matching
            // ProfileTypes item under the guard flag.
            BindSettingWithSelected(MotionUI.MotionProfileType,
               () => (SelectedProfileType.Value == null) ? null : new MotionProfileTypeWrapper((McProfileType)SelectedProfileType.Value),
               _ =>
               {
                   _isTypeChangedFromSettingChanged = true;
                   // Items are matched by Value, not by reference. Single throws unless exactly
                   // one item in ProfileTypes has a Value equal to the setting's.
                   SelectedProfileType = ProfileTypes.Single(i => i.Value.Equals(_.Value));
                   _isTypeChangedFromSettingChanged = false;
               },
               nameof(SelectedProfileType));

            BindSetting(MotionUI.MaxVelocity, nameof(MaxVelocityInput));
            BindSetting(MotionUI.MaxVelocityPid, nameof(MaxVelocityPidInput));
            BindSetting(MotionUI.MinVelocityPid, nameof(MinVelocityPidInput));
            BindSetting(MotionUI.MaxTorquePid, nameof(MaxTorquePidInput));
            BindSetting(MotionUI.MinTorquePid, nameof(MinTorquePidInput));
            BindSetting(MotionUI.MaxAcceleration, nameof(MaxAccelerationInput));
            BindSetting(MotionUI.MaxDeceleration, nameof(MaxDecelerationInput));
            BindSetting(MotionUI.MaxJerk, nameof(MaxJerkInput));
            BindSetting(MotionUI.MaxJolt, nameof(MaxJoltInput));
            BindSetting(MotionUI.MaxPositionLag, nameof(MaxPositionLagInput));
            BindSetting(MotionUI.IntargetRange, nameof(IntargetRangeInput));

            // The handler reacts only to SelectedProfileType and the four reset-tracked inputs;
            // all other property names fall through the switch.
            PropertyChanged += MotionVM_PropertyChanged_Form_UI;

            Axis.PropertyChanged += (s, e) =>
            {
                // Only UnitConversion affects the unit labels here. Profile-type changes re-raise
                // them from the SelectedProfileType setter.
                if (e.PropertyName == nameof(IAxisModel.UnitConversion))
                {
                    RaisePropertyChanged(nameof(AccelerationAndDecelerationUnitForProfile));
                    RaisePropertyChanged(nameof(JerkUnitForProfile));
                    RaisePropertyChanged(nameof(JoltUnitForProfile));
                }
            };
        }

        public MotionUI MotionUI { get; }
        public IAxisModel Axis { get; }

        /// <summary>
        /// Example trace: the user picks a type, and the setter's last event reaches this handler
        /// with SelectedProfileType. The guard is set, and MaxAccelerationInput is written, raising
        /// its event. The handler re-enters, sees the guard and returns, so
        /// IsMaxAccelerationInputReset is then set true and stays true. Later, typing into
        /// MaxAccelerationInput reaches the matching case with the guard clear and sets that flag
        /// false.
        /// </summary>
        void MotionVM_PropertyChanged_Form_UI(object sender, PropertyChangedEventArgs e)
        {
            if (_isTypeChangedFromSettingChanged)
                return;
            if (_isResetingAfterTypeChanged)
                return;
            _isResetingAfterTypeChanged = true;
            switch (e.PropertyName)
            {
                case nameof(SelectedProfileType):
                    {
                        // Each suggestion is computed from the axis config and turned into text
                        // with ToPureDigits before it replaces whatever the user had typed.
                        MaxAccelerationInput = DefaultMotionParameters.GetSuggestedMaxAcceleration(_axisConfig).ToPureDigits();
                        MaxDecelerationInput = DefaultMotionParameters.GetSuggestedMaxDeceleration(_axisConfig).ToPureDigits();
                        MaxJerkInput = DefaultMotionParameters.GetSuggestedMaxJerk(_axisConfig).ToPureDigits();
                        MaxJoltInput = DefaultMotionParameters.GetSuggestedMaxJolt(_axisConfig).ToPureDigits();

                        // Each setter raises IsWarningVisible, so the warning appears once any
                        // flag becomes true.
                        IsMaxAccelerationInputReset = true;
                        IsMaxDecelerationInputReset = true;
                        IsMaxJerkInputReset = true;
                        IsMaxJoltInputReset = true;

                        _toastMessageShower.ShowToastMessage(KsLanguage.LAN.UPDATE_SETTINGS_BY_PROFILE_TYPE, MessageDuration.Long);
                    }
                    break;
                // A user edit clears only its own flag. IsWarningVisible stays true while any of
                // the other three are still reset.
                case nameof(MaxAccelerationInput):
                    IsMaxAccelerationInputReset = false;
                    break;
                case nameof(MaxDecelerationInput):
                    IsMaxDecelerationInputReset = false;
                    break;
                case nameof(MaxJerkInput):
                    IsMaxJerkInputReset = false;
                    break;
                case nameof(MaxJoltInput):
                    IsMaxJoltInputReset = false;
                    break;
            }
            _isResetingAfterTypeChanged = false;
        }

        #region Profile Type = delay
        /// <summary>
        /// A null selection counts as delay-in-seconds, so the labels read seconds before any type
        /// is chosen.
        /// </summary>
        public bool IsDelayInSecondSelected => SelectedProfileType.Value == null ? true : (McProfileType)SelectedProfileType.Value == McProfileType.profileDelayInSecond;

        /// <summary>
        /// With delay-in-seconds selected the label is seconds whatever the axis setting.
        /// Otherwise, for example with UnitConversion false, it is counts per second squared.
        /// </summary>
        public string AccelerationAndDecelerationUnitForProfile
        {
            get
            {
                if (IsDelayInSecondSelected)
                    return KsLanguage.LAN.SECONDS;
                else
                {
                    if (!Axis.UnitConversion)
                        return KsLanguage.LAN.COUNT_SECOND_SQUARE;
                    else
                        return KsLanguage.LAN.USER_UNIT_SECOND_SQUARE;
                }
            }
        }
        /// <summary>
        /// Same choice as the acceleration label, one time power higher: cube instead of square.
        /// </summary>
        public string JerkUnitForProfile
        {
            get
            {
                if (IsDelayInSecondSelected)
                    return KsLanguage.LAN.SECONDS;
                else
                {
                    if (!Axis.UnitConversion)
                        return KsLanguage.LAN.COUNT_SECOND_CUBE;
                    else
                        return KsLanguage.LAN.USER_UNIT_SECOND_CUBE;
                }
            }
        }

        /// <summary>
        /// Same choice again, with the fourth power of time.
        /// </summary>
        public string JoltUnitForProfile
        {
            get
            {
                if (IsDelayInSecondSelected)
                    return KsLanguage.LAN.SECONDS;
                else
                {
                    if (!Axis.UnitConversion)
                        return KsLanguage.LAN.COUNT_SECOND_QUAD;
                    else
                        return KsLanguage.LAN.USER_UNIT_SECOND_QUAD;
                }
            }
        }
        #endregion


        /// <summary>
        /// Built anew from every McProfileType value on each read, which is why lookups compare
        /// Value rather than item identity.
        /// </summary>
        public IEnumerable<BindingItem> ProfileTypes => Enum.GetValues(typeof(McProfileType)).Cast<McProfileType>().Select(a => a.ToBindingItem());
        BindingItem _selectedProfileType;
        /// <summary>
        /// Setting an equal item does nothing, so no reset or toast happens. The dependent labels
        /// are raised before SelectedProfileType itself, so they are current when the handler runs
        /// on that last event.
        /// </summary>
        public BindingItem SelectedProfileType
        {
            get { return _selectedProfileType; }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedProfileType, value))
                    return;
                _selectedProfileType = value;
                RaisePropertyChanged(nameof(IsDelayInSecondSelected));
                RaisePropertyChanged(nameof(AccelerationAndDecelerationUnitForProfile));
                RaisePropertyChanged(nameof(JerkUnitForProfile));
                RaisePropertyChanged(nameof(JoltUnitForProfile));
                RaisePropertyChanged(nameof(SelectedProfileType));
            }
        }


        #region Input and Error
        /// <summary>
        /// Kept as raw text. string.Equals is ordinal, so a change in case or whitespace still
        /// counts as a change and raises the event.
        /// </summary>
        string _maxVelocityInput;
        public string MaxVelocityInput
        {
            get { return _maxVelocityInput; }
            set
            {
                if (string.Equals(_maxVelocityInput, value))
                    return;
                _maxVelocityInput = value;
                RaisePropertyChanged(nameof(MaxVelocityInput));
            }
        }

        string _minVelocityPidInput;
        public string MinVelocityPidInput
        {
            get { return _minVelocityPidInput; }
            set
            {
                if (string.Equals(_minVelocityPidInput, value))
                    return;
                _minVelocityPidInput = value;
                RaisePropertyChanged(nameof(MinVelocityPidInput));
            }
        }

        string _maxTorquePidInput;
        public string MaxTorquePidInput
        {
            get { return _maxTorquePidInput; }
            set
            {
                if (string.Equals(_maxTorquePidInput, value))
                    return;
                _maxTorquePidInput = value;
                RaisePropertyChanged(nameof(MaxTorquePidInput));
            }
        }

        string _minTorquePidInput;
        public string MinTorquePidInput
        {
            get { return _minTorquePidInput; }
            set
            {
                if (string.Equals(_minTorquePidInput, value))
                    return;
                _minTorquePidInput = value;
                RaisePropertyChanged(nameof(MinTorquePidInput));
            }
        }

        /// <summary>
        /// Every change raised here passes through the handler. It clears
        /// IsMaxAccelerationInputReset unless the write came from the handler's own reset.
        /// </summary>
        string _maxAccelerationInput;
        public string MaxAccelerationInput
        {
            get { return _maxAccelerationInput; }
            set
            {
                if (string.Equals(_maxAccelerationInput, value))
                    return;
                _maxAccelerationInput = value;
                RaisePropertyChanged(nameof(MaxAccelerationInput));
            }
        }

        /// <summary>
        /// Tracked like the acceleration input, against IsMaxDecelerationInputReset.
        /// </summary>
        string _maxDecelerationInput;
        public string MaxDecelerationInput
        {
            get { return _maxDecelerationInput; }
            set
            {
                if (string.Equals(_maxDecelerationInput, value))
                    return;
                _maxDecelerationInput = value;
                RaisePropertyChanged(nameof(MaxDecelerationInput));
            }
        }

        

        /// <summary>
        /// Tracked like the acceleration input, against IsMaxJerkInputReset.
        /// </summary>
        string _maxJerkInput;
        public string MaxJerkInput
        {
            get { return _maxJerkInput; }
            set
            {
                if (string.Equals(_maxJerkInput, value))
                    return;
                _maxJerkInput = value;
                RaisePropertyChanged(nameof(MaxJerkInput));
            }
        }


        
        /// <summary>
        /// Tracked like the acceleration input, against IsMaxJoltInputReset.
        /// </summary>
        string _maxJoltInput;
        public string MaxJoltInput
        {
            get { return _maxJoltInput; }
            set
            {
                if (string.Equals(_maxJoltInput, value))
                    return;
                _maxJoltInput = value;
                RaisePropertyChanged(nameof(MaxJoltInput));
            }
        }

        /// <summary>
        /// Not reset on a profile-type change; its events reach the handler but match no case.
        /// </summary>
        string _maxVelocityPidInput;
        public string MaxVelocityPidInput
        {
            get { return _maxVelocityPidInput; }
            set
            {
                if (string.Equals(_maxVelocityPidInput, value))
                    return;
                _maxVelocityPidInput = value;
                RaisePropertyChanged(nameof(MaxVelocityPidInput));
            }
        }
        string _maxPositionLagInput;
        public string MaxPositionLagInput
        {
            get { return _maxPositionLagInput; }
            set
            {
                if (string.Equals(_maxPositionLagInput, value))
                    return;
                _maxPositionLagInput = value;
                RaisePropertyChanged(nameof(MaxPositionLagInput));
            }
        }

        string _intargetRangeInput;
        public string IntargetRangeInput
        {
            get { return _intargetRangeInput; }
            set
            {
                if (string.Equals(_intargetRangeInput, value))
                    return;
                _intargetRangeInput = value;
                RaisePropertyChanged(nameof(IntargetRangeInput));
            }
        }


        /// <summary>
        /// Example: after a type change all four flags are true. Editing jerk and jolt clears two
        /// of them, but the warning stays until acceleration and deceleration are edited too.
        /// </summary>
        public bool IsWarningVisible => IsMaxAccelerationInputReset || IsMaxDecelerationInputReset || IsMaxJerkInputReset || IsMaxJoltInputReset;

        bool _isMaxAccelerationInputReset;
        /// <summary>
        /// Set true only by the handler's SelectedProfileType branch and false only by its
        /// MaxAccelerationInput branch. The early return prevents repeated IsWarningVisible events.
        /// </summary>
        public bool IsMaxAccelerationInputReset
        {
            get { return _isMaxAccelerationInputReset; }
            set
            {
                if (_isMaxAccelerationInputReset == value)
                    return;
                _isMaxAccelerationInputReset = value;

                RaisePropertyChanged(nameof(IsWarningVisible));
                RaisePropertyChanged(nameof(IsMaxAccelerationInputReset));
            }
        }

        bool _isMaxDecelerationInputReset;
        /// <summary>
        /// Follows the same pattern as IsMaxAccelerationInputReset, for deceleration.
        /// </summary>
        public bool IsMaxDecelerationInputReset
        {
            get { return _isMaxDecelerationInputReset; }
            set
            {
                if (_isMaxDecelerationInputReset == value)
                    return;
                _isMaxDecelerationInputReset = value;

                RaisePropertyChanged(nameof(IsWarningVisible));
                RaisePropertyChanged(nameof(IsMaxDecelerationInputReset));
            }
        }

        bool _isMaxJerkInputReset;
        /// <summary>
        /// Follows the same pattern as IsMaxAccelerationInputReset, for jerk.
        /// </summary>
        public bool IsMaxJerkInputReset
        {
            get { return _isMaxJerkInputReset; }
            set
            {
                if (_isMaxJerkInputReset == value)
                    return;
                _isMaxJerkInputReset = value;

                RaisePropertyChanged(nameof(IsWarningVisible));
                RaisePropertyChanged(nameof(IsMaxJerkInputReset));
            }
        }

        bool _isMaxJoltInputReset;
        /// <summary>
        /// Follows the same pattern as IsMaxAccelerationInputReset, for jolt.
        /// </summary>
        public bool IsMaxJoltInputReset
        {
            get { return _isMaxJoltInputReset; }
            set
            {
                if (_isMaxJoltInputReset == value)
                    return;
                _isMaxJoltInputReset = value;

                RaisePropertyChanged(nameof(IsWarningVisible));
                RaisePropertyChanged(nameof(IsMaxJoltInputReset));
            }
        }
        #endregion
    }
}
