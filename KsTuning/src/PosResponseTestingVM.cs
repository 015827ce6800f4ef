/*
 * Position-mode variant of the response test view model: it fills in the base class's hooks with
 * position-specific labels, visibility flags, control mode, delay type and logged variables. No
 * PID settings are overridden. Only the amplitude unit and the recommended-value tooltip depend on
 * the axis; the rest are constants.
 */
using System.Collections.Generic;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using KScope;

namespace KsTuning
{
    public class PosResponseTestingVM : ResponseTestingVM
    {
        public PosResponseTestingVM(AxisTuningVM tuningVM, ResponseTestingVMDependencies dependencies) : base(tuningVM, dependencies)
        {
            // AmplitudeUnit is computed from the axis, so it raises no change of its own; this
            // relays each DistanceUnit change from the axis as a change of AmplitudeUnit, so a
            // bound unit label refreshes.
            this.RaiseNotificationWhenValueChanged(Axis, nameof(Axis.DistanceUnit), nameof(AmplitudeUnit));
        }

        public override string AmplitudeHeader => LAN.MOVE_HEADER;

        public override string AmplitudeUnit => Axis.DistanceUnit;

        public override bool IsPositionDelayVisible => false;

        public override bool IsAdditionalVelocityInputVisible => true;

        public override string TestButtonTooltip => LAN.POS_TEST_BTN_TOOLTIP;
        /// <summary>
        /// Position test: direct-position mode and no PID override; the position log is passed no delay type.
        /// </summary>
        protected override McControlMode ControlMode => McControlMode.modeDirectPos;

        protected override DelayType DelayType => DelayType.Position;

        protected override McPidSettings Pid => null;

        /// <summary>
        /// The hint is five times the unit's denominator, formatted as a double; for example, a
        /// denominator of 10000 shows the recommended value 50000.
        /// </summary>
        public override string RecommendedValueTooltip => $"{LAN.RECOMMENDED_VALUE} {Axis.Unit.Denominator * 5d}";

        protected override List<KsLogVariable> VisibleVariables => _visibleVariables;

        /// <summary>
        /// Static, so every instance shares one list: actual and interpolated position and
        /// velocity.
        /// </summary>
        private static readonly List<KsLogVariable> _visibleVariables = new List<KsLogVariable>
        {
            KsLogVariable.logActualPosition,
            KsLogVariable.logInterpolationPosition,
            KsLogVariable.logActualVelocity,
            KsLogVariable.logInterpolationVelocity,
        };
    }
}
