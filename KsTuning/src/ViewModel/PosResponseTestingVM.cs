/*
 * Configures the shared response test for position control. Amplitudes are in user units, there is
 * no position delay input, an extra velocity input is shown, and position control mode and delay
 * type are used. The scope shows velocity, position, velocity reference and following error.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using KScope;
using KsLanguage;
using System.Collections.Generic;

namespace KsTuning.ViewModel
{
    public class PosResponseTestingVM : ResponseTestingVM
    {
        private IAxisConfig _axisConfig;
        public PosResponseTestingVM(TuningVM tuningVM, IAxisModel axis, ScopeVM scopeVM, ISubsystemInfo subsystemInfo,
         IAxisDownloader axisDownloader, IAxisConfig axisConfig)
            : base(tuningVM, axis, scopeVM, subsystemInfo, axisDownloader)
        {
            _axisConfig = axisConfig;
        }

        public override string AmplitudeUnit => LAN.USER_UNITS;
        public override bool IsPositionDelayVisible => false;
        public override bool IsAdditionalVelocityInputVisible => true;
        public override string TestButtonTooltip => LAN.POS_TEST_BTN_TOOLTIP;
        protected override ControlMode ControlMode => ControlMode.MC_CTRLMODE_POSITION;
        protected override DelayType DelayType => DelayType.Position;
        protected override Pid Pid
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// The recommended value is five times the configured unit denominator. With a denominator
        /// of 1000, the tooltip reads the RECOMMENDED_VALUE text followed by 5000.
        /// </summary>
        public override string RecommendedValueTooltip => string.Format("{0} {1}", LAN.RECOMMENDED_VALUE, (_axisConfig.Unit.Denominator.ConfigValue * 5).ToString());

        /// <summary>
        /// Static, so every instance hands the base class the same list.
        /// </summary>
        private static List<MC_LogVariable> _visibleVariables = new List<MC_LogVariable>()
        {
            MC_LogVariable.MC_LOGVAR_VEL,
            MC_LogVariable.MC_LOGVAR_POS,
            MC_LogVariable.MC_LOGVAR_VEL_REF,
            MC_LogVariable.MC_LOGVAR_FOLLOW_ERR,
        };
        protected override List<MC_LogVariable> VisibleVariables => _visibleVariables;
    }
}
