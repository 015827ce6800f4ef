/*
 * Groups the tuning nodes for the velocity, torque and position control modes under one UI node,
 * each built from the axis config and watched so that their changes reach this node.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public sealed class TuningUI : UiNode
    {
        private TuningUiForControlMode _velocityTuningUi;
        private TuningUiForControlMode _torqueTuningUi;
        private TuningUiForControlMode _positionTuningUi;

        /// <summary>
        /// Constructor that also need a parent UI element.
        /// </summary>
        /// <param name="parent">the parent UI element</param>
        /// <param name="axisConfig">the axis.</param>
        public TuningUI(IUiNode parent, IAxisConfig axisConfig)
            : base(parent)
        {
            // All three nodes get the same FeedbackDelay setting instance, so a change made
            // through one shows in the others. The position node gets no PID config, so it holds
            // always-disabled placeholder settings.
            VelocityTuningUI =
                new TuningUiForControlMode(this, axisConfig.VelocityPid, axisConfig.FeedbackDelay);
            TorqueTuningUI =
                new TuningUiForControlMode(this, axisConfig.TorquePid, axisConfig.FeedbackDelay);
            PositionTuningUI =
                new TuningUiForControlMode(this, null, axisConfig.FeedbackDelay);

            // Called only after all three properties are set, since it takes their current values.
            WatchChildren(VelocityTuningUI, TorqueTuningUI, PositionTuningUI);
        }

        /// <summary>
        /// Gets the Velocity Tuning UI.
        /// </summary>
        public TuningUiForControlMode VelocityTuningUI
        {
            get =>_velocityTuningUi;
            set
            {
                if (Equals(_velocityTuningUi, value))
                    return;
                _velocityTuningUi = value;
                RaisePropertyChanged(nameof(VelocityTuningUI));
            }
        }

        /// <summary>
        /// Gets the Torque Tuning UI.
        /// </summary>
        public TuningUiForControlMode TorqueTuningUI
        {
            get => _torqueTuningUi;
            set
            {
                if (Equals(_torqueTuningUi, value))
                    return;
                _torqueTuningUi = value;
                RaisePropertyChanged(nameof(TorqueTuningUI));
            }
        }

        /// <summary>
        /// Gets the Position Tuning UI.
        /// </summary>
        public TuningUiForControlMode PositionTuningUI
        {
            get => _positionTuningUi;
            set
            {
                if (Equals(_positionTuningUi, value))
                    return;
                _positionTuningUi = value;
                RaisePropertyChanged(nameof(PositionTuningUI));
            }
        }
    }
}
