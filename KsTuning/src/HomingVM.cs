/*
 * Holds the homing parameters picked on the page: one of six modes, one of two directions, and an
 * end velocity that must be zero or more. The mode exists both as a wrapper for the list and as
 * the plain enum value that is stored. The last valid velocity text is remembered so that
 * RevertInvalidInput_and_SetToModel can put it back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The homing page of an axis: the home switch and drive homing settings (HomingUI) and the
    /// parameters of the homing action that the testing page runs (mode, direction, end velocity).
    /// </summary>
    public class HomingVM : ValidatableViewModel
    {
        /// <summary>
        /// These are the defaults until the user picks something else: on-position homing in the
        /// positive direction.
        /// </summary>
        private McHomingMode _selectedHomingModeVal = McHomingMode.homingOnPosition;
        private McDirection _selectedHomingDirectionVal = McDirection.mcPositiveDirection;
        private string _endVelocityInput;
        /// <summary>
        /// Updated only when the velocity passes validation; it is the value restored on leaving
        /// the page.
        /// </summary>
        private string _lastValidEndVelocityInput;

        public HomingVM(HomingUI homingUI, IAxisConfig axisConfig)
        {
            HomingUI = homingUI;
            // The wrappers are built once for the list, but the SelectedHomingMode getter builds a
            // new one from the enum value on every read.
            HomingModes = new[]
            {
                McHomingMode.homingOnPosition, McHomingMode.homingSoft, McHomingMode.homingSensor,
                McHomingMode.homingLatch, McHomingMode.homingSlave, McHomingMode.homingSlaveManual,
            }.Select(a => new HomingModeWrapper(a)).ToList();
            HomingDirections = new[] { McDirection.mcPositiveDirection, McDirection.mcNegativeDirection };

            // The rule is added before the first assignment on the next line, so the default
            // velocity is validated. If it is valid, it becomes the fallback; if not, the fallback
            // stays null.
            Validator.AddRule(nameof(EndVelocityInput), () => RuleResultHelper.AssertEqualOrLarger0(EndVelocityInputVal));
            EndVelocityInput = axisConfig.GetDefaultVelocity().ToPureDigits();
        }

        public HomingUI HomingUI { get; }

        public IReadOnlyList<HomingModeWrapper> HomingModes { get; }

        public IReadOnlyList<McDirection> HomingDirections { get; }

        public HomingModeWrapper SelectedHomingMode
        {
            get => new HomingModeWrapper(SelectedHomingModeVal);
            set
            {
                // A null selection is ignored, so the mode keeps its last value.
                if (value != null)
                    SelectedHomingModeVal = value.Value;
            }
        }

        public McHomingMode SelectedHomingModeVal
        {
            get => _selectedHomingModeVal;
            set
            {
                if (_selectedHomingModeVal == value)
                    return;
                _selectedHomingModeVal = value;
                RaisePropertyChanged();
                // Both names are raised because either can be bound.
                RaisePropertyChanged(nameof(SelectedHomingMode));
            }
        }

        public McDirection SelectedHomingDirectionVal
        {
            get => _selectedHomingDirectionVal;
            set
            {
                if (_selectedHomingDirectionVal == value)
                    return;
                _selectedHomingDirectionVal = value;
                RaisePropertyChanged();
            }
        }

        public string EndVelocityInput
        {
            get => _endVelocityInput;
            set
            {
                if (_endVelocityInput == value)
                    return;
                _endVelocityInput = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(EndVelocityInputVal));
                // Validation has to run before the check, since HasError reads the result of this
                // validation.
                Validator.ValidateCaller(nameof(EndVelocityInput));
                if (!HasError(nameof(EndVelocityInput)))
                    _lastValidEndVelocityInput = value;
            }
        }

        public double? EndVelocityInputVal => EndVelocityInput.ToDouble();

        /// <summary>
        /// An invalid end velocity goes back to the last valid one when the page is left.
        /// </summary>
        public override Task RevertInvalidInput_and_SetToModel()
        {
            // Example: last valid "10", then "-1" is typed and fails; leaving the page sets "10"
            // back, and the setter revalidates it.
            if (HasError(nameof(EndVelocityInput)))
                EndVelocityInput = _lastValidEndVelocityInput;
            return Task.CompletedTask;
        }
    }
}
