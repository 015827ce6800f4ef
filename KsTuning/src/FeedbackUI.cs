/*
 * Groups the axis's feedback settings: the primary unit scaling from Unit, the
 * position-to-velocity ratio and torque reversal. It also nests an extra-encoder section that
 * reads from InternalUnit.
 */
namespace KsTuning
{
    public class FeedbackUI : UiNode
    {
        #region Constructors and Destructor

        public FeedbackUI(UiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            // The nested section is created with this node as its parent. It is then watched like
            // the plain settings, so changes inside it also reach this node.
            ExtraEncoderUI = new ExtraEncoderUI(this, axisConfig);
            Enable = axisConfig.Unit.Enable;
            Numerator = axisConfig.Unit.Numerator;
            Denominator = axisConfig.Unit.Denominator;
            Reverse = axisConfig.Unit.Reverse;
            PosToVelRatio = axisConfig.PosToVelRatio;
            TorqueReverse = axisConfig.TorqueReverse;

            // The nested ExtraEncoderUI node is registered in the same list as the individual
            // Setting objects.
            WatchChildren(Enable,
                    ExtraEncoderUI,
                    Numerator,
                    Denominator,
                    Reverse,
                    PosToVelRatio,
                    TorqueReverse);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public ExtraEncoderUI ExtraEncoderUI { get; }

        public Setting<bool> Enable { get; }

        public Setting<double> Numerator { get; }

        public Setting<double> Denominator { get; }

        public Setting<bool> Reverse { get; }

        public Setting<double> PosToVelRatio { get; }

        public Setting<bool> TorqueReverse { get; }

        #endregion Public Properties
    }
}
