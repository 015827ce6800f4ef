/*
 * Holds the motion tuning form as strings and ties each one to a MotionUI setting through
 * BindSetting, passing the property name to update. When the selected profile type changes from
 * the form, the PropertyChanged handler replaces the acceleration, deceleration, jerk and jolt
 * inputs with values suggested by the axis configuration and raises a reset flag for each. A later
 * edit to one of those four inputs clears its flag, and IsWarningVisible stays true while any flag
 * is set. Two guard fields keep the handler from reacting to type changes that come from the
 * setting, and to its own assignments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning.ViewModel
{
    public class MotionVM : ValidatableViewModelBase
    {
        /// <summary>
        /// Supplies the suggested acceleration, deceleration, jerk and jolt values used after a
        /// profile type change.
        /// </summary>
        private IAxisConfig _axisConfig;
        /// <summary>
        /// Set only while the handler is running, so that the PropertyChanged events raised by its
        /// own assignments return early instead of being handled as user edits.
        /// </summary>
        private bool _isResetingAfterTypeChanged;
        /// <summary>
        /// Set only while a value arriving from the MotionProfileType setting is being applied, so
        /// that the type change does not overwrite the four inputs with suggestions.
        /// </summary>
        private bool _isTypeChangedFromSettingChanged;
        private BindingItem _selectedProfileType;
        private string _maxVelocityInput;
        private string _minVelocityInput;
        private string _maxTorquePidInput;
        private string _maxAccelerationInput;
        private string _maxDecelerationInput;
        private string _maxJerkInput;
        private string _maxJoltInput;
        private string _maxVelocityPidInput;
        private string _maxPositionLagInput;
        private string _intargetRangeInput;
        /// <summary>
        /// One flag per suggested input: it is true from the moment the input is filled with a
        /// suggestion until the input is next changed.
        /// </summary>
        private bool _isMaxAccelerationInputReset;
        private bool _isMaxDecelerationInputReset;
        private bool _isMaxJerkInputReset;
        private bool _isMaxJoltInputReset;

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionVM"/> class.
        /// </summary>
        /// <param name="motionUI">The motion UI.</param>
        /// <param name="axisConfig">The axis configuration.</param>
        public MotionVM(MotionUI motionUI, IAxisConfig axisConfig)
        {
            MotionUI = motionUI;
            _axisConfig = axisConfig;

            // The first delegate turns the selected item into a MotionProfileTypeWrapper, or null
            // when no value is selected; the second applies a setting value by picking the
            // matching item.
            BindSetting(MotionUI.MotionProfileType,
                () =>
                {
                    if ((object)SelectedProfileType.Value != null)
                    {
                        return new MotionProfileTypeWrapper(
                            (MotionProfileType)(object)SelectedProfileType.Value);
                    }

                    return null;
                },
                _ =>
                {
                    _isTypeChangedFromSettingChanged = true;

                    // Single throws unless exactly one item in ProfileTypes has a Value equal to
                    // the setting's value.
                    SelectedProfileType = this.ProfileTypes.Single(i => i.Value.Equals(_.Value));

                    // The guard is cleared after the assignment, so the PropertyChanged handler
                    // has already run and returned early.
                    _isTypeChangedFromSettingChanged = false;
                }, "SelectedProfileType");

            BindSetting(MotionUI.MaxVelocity, "MaxVelocityInput");
            BindSetting(MotionUI.MinVelocity, "MinVelocityInput");
            BindSetting(MotionUI.MaxTorquePid, "MaxTorquePidInput");
            BindSetting(MotionUI.MaxAcceleration, "MaxAccelerationInput");
            BindSetting(MotionUI.MaxDeceleration, "MaxDecelerationInput");
            BindSetting(MotionUI.MaxJerk, "MaxJerkInput");
            BindSetting(MotionUI.MaxJolt, "MaxJoltInput");
            BindSetting(MotionUI.MaxVelocityPid, "MaxVelocityPidInput");
            BindSetting(MotionUI.MaxPositionLag, "MaxPositionLagInput");
            BindSetting(MotionUI.IntargetRange, "IntargetRangeInput");

            // Subscribing after every binding is set up means no setting work done in the
            // constructor reaches the handler through this subscription.
            this.PropertyChanged += MotionVM_PropertyChanged_Form_UI;
        }

        public MotionUI MotionUI { get; }

        /// <summary>
        /// Reacts to changes made through the form: a new profile type resets the four motion
        /// limits to suggestions, and a direct edit to one of them clears its reset flag.
        /// </summary>
        private void MotionVM_PropertyChanged_Form_UI(
            object sender,
            PropertyChangedEventArgs e)
        {
            if (_isTypeChangedFromSettingChanged)
            {
                return;
            }

            if (_isResetingAfterTypeChanged)
            {
                return;
            }

            // From here until the end of the method, assignments made below raise PropertyChanged
            // again, and those nested calls return at the check above.
            _isResetingAfterTypeChanged = true;

            switch (e.PropertyName)
            {
                case "SelectedProfileType":
                    // Each suggestion is formatted with the current culture's ToString. Storing it
                    // raises PropertyChanged, which the guard absorbs, so the flag is not cleared
                    // before it is set.
                    MaxAccelerationInput = _axisConfig.GetSuggestedMaxAcceleration().ToString();
                    MaxDecelerationInput = _axisConfig.GetSuggestedMaxDeceleration().ToString();
                    MaxJerkInput = _axisConfig.GetSuggestedMaxJerk().ToString();
                    MaxJoltInput = _axisConfig.GetSuggestedMaxJolt().ToString();

                    // The flags are set after the inputs so that they end up true. Each setter
                    // also raises IsWarningVisible.
                    IsMaxAccelerationInputReset = true;
                    IsMaxDecelerationInputReset = true;
                    IsMaxJerkInputReset = true;
                    IsMaxJoltInputReset = true;
                    break;

                // The user edited an input that had held a suggestion, so the warning for that
                // input is withdrawn. When all four flags are false, IsWarningVisible becomes
                // false.
                case "MaxAccelerationInput":
                    IsMaxAccelerationInputReset = false;
                    break;

                case "MaxDecelerationInput":
                    IsMaxDecelerationInputReset = false;
                    break;

                case "MaxJerkInput":
                    IsMaxJerkInputReset = false;
                    break;

                case "MaxJoltInput":
                    IsMaxJoltInputReset = false;
                    break;
            }

            // Property names not handled above, such as IsDelayInSecondSelected, fall through here
            // with no effect.
            _isResetingAfterTypeChanged = false;
        }

        #region Form inputs

        /// <summary>
        /// Gets a value indicating whether [Delay in Second] is selected.
        /// </summary>
        public bool IsDelayInSecondSelected
        {
            // With no value selected this returns true. Otherwise it is true only for SCurve01.
            get
            {
                if ((object)SelectedProfileType.Value != null)
                {
                    return (MotionProfileType)(object)SelectedProfileType.Value
                        == MotionProfileType.SCurve01;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the profile types.
        /// </summary>
        public IEnumerable<BindingItem> ProfileTypes
        {
            // Builds one BindingItem per MotionProfileType value, in the order Enum.GetValues
            // returns them. The sequence is created again on every read.
            get
            {
                return ((MotionProfileType[])Enum.GetValues(typeof (MotionProfileType)))
                    .Cast<MotionProfileType>()
                    .Select(d => EnumBindingHelper.ToBindingItem(d));
            }
        }

        /// <summary>
        /// Gets the selected profile types.
        /// </summary>
        public BindingItem SelectedProfileType
        {
            get { return _selectedProfileType; }
            set
            {
                // Equal values raise nothing, so selecting the current item again does not refill
                // the suggested inputs.
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedProfileType, value))
                {
                    return;
                }

                _selectedProfileType = value;
                // IsDelayInSecondSelected is raised before SelectedProfileType, so the dependent
                // display is refreshed before the handler reacts to the type change.
                RaisePropertyChanged("IsDelayInSecondSelected");
                RaisePropertyChanged("SelectedProfileType");
            }
        }

        public string MaxVelocityInput
        {
            get { return _maxVelocityInput; }
            set
            {
                // Ordinal comparison means a change in text alone raises an event, even when the
                // number is the same: "1.0" replacing "1" is a change, while "100" replacing "100"
                // is not.
                if (string.Equals(_maxVelocityInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxVelocityInput = value;
                RaisePropertyChanged("MaxVelocityInput");
            }
        }

        public string MinVelocityInput
        {
            get { return _minVelocityInput; }
            set
            {
                if (string.Equals(_minVelocityInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _minVelocityInput = value;
                RaisePropertyChanged("MinVelocityInput");
            }
        }

        public string MaxTorquePidInput
        {
            get { return _maxTorquePidInput; }
            set
            {
                if (string.Equals(_maxTorquePidInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxTorquePidInput = value;
                RaisePropertyChanged("MaxTorquePidInput");
            }
        }

        /// <summary>
        /// Writing this input outside the handler clears IsMaxAccelerationInputReset. The same
        /// pattern holds for the deceleration, jerk and jolt inputs below.
        /// </summary>
        public string MaxAccelerationInput
        {
            get { return _maxAccelerationInput; }
            set
            {
                if (string.Equals(_maxAccelerationInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxAccelerationInput = value;
                RaisePropertyChanged("MaxAccelerationInput");
            }
        }

        public string MaxDecelerationInput
        {
            get { return _maxDecelerationInput; }
            set
            {
                if (string.Equals(_maxDecelerationInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxDecelerationInput = value;
                RaisePropertyChanged("MaxDecelerationInput");
            }
        }

        public string MaxJerkInput
        {
            get { return _maxJerkInput; }
            set
            {
                if (string.Equals(_maxJerkInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxJerkInput = value;
                RaisePropertyChanged("MaxJerkInput");
            }
        }

        public string MaxJoltInput
        {
            get { return _maxJoltInput; }
            set
            {
                if (string.Equals(_maxJoltInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxJoltInput = value;
                RaisePropertyChanged("MaxJoltInput");
            }
        }

        public string MaxVelocityPidInput
        {
            get { return _maxVelocityPidInput; }
            set
            {
                if (string.Equals(_maxVelocityPidInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxVelocityPidInput = value;
                RaisePropertyChanged("MaxVelocityPidInput");
            }
        }

        public string MaxPositionLagInput
        {
            get { return _maxPositionLagInput; }
            set
            {
                if (string.Equals(_maxPositionLagInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _maxPositionLagInput = value;
                RaisePropertyChanged("MaxPositionLagInput");
            }
        }

        public string IntargetRangeInput
        {
            get { return _intargetRangeInput; }
            set
            {
                if (string.Equals(_intargetRangeInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _intargetRangeInput = value;
                RaisePropertyChanged("IntargetRangeInput");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the warning is visible.
        /// </summary>
        public bool IsWarningVisible
        {
            get
            {
                // True while at least one of the four inputs still holds a suggested value that
                // the user has not edited.
                return IsMaxAccelerationInputReset
                || IsMaxDecelerationInputReset
                || IsMaxJerkInputReset
                || IsMaxJoltInputReset;
            }
        }

        public bool IsMaxAccelerationInputReset
        {
            get { return _isMaxAccelerationInputReset; }
            set
            {
                if (_isMaxAccelerationInputReset == value)
                {
                    return;
                }

                // IsWarningVisible is computed from all four flags, so every flag setter announces
                // it along with its own name.
                _isMaxAccelerationInputReset = value;
                RaisePropertyChanged("IsWarningVisible");
                RaisePropertyChanged("IsMaxAccelerationInputReset");
            }
        }

        public bool IsMaxDecelerationInputReset
        {
            get { return _isMaxDecelerationInputReset; }
            set
            {
                if (_isMaxDecelerationInputReset == value)
                {
                    return;
                }

                _isMaxDecelerationInputReset = value;
                RaisePropertyChanged("IsWarningVisible");
                RaisePropertyChanged("IsMaxDecelerationInputReset");
            }
        }

        public bool IsMaxJerkInputReset
        {
            get { return _isMaxJerkInputReset; }
            set
            {
                if (_isMaxJerkInputReset == value)
                {
                    return;
                }

                _isMaxJerkInputReset = value;
                RaisePropertyChanged("IsWarningVisible");
                RaisePropertyChanged("IsMaxJerkInputReset");
            }
        }

        public bool IsMaxJoltInputReset
        {
            get { return _isMaxJoltInputReset; }
            set
            {
                if (_isMaxJoltInputReset == value)
                {
                    return;
                }

                _isMaxJoltInputReset = value;
                RaisePropertyChanged("IsWarningVisible");
                RaisePropertyChanged("IsMaxJoltInputReset");
            }
        }

        #endregion
    }
}
