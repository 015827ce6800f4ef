/*
 * Exposes the axis's internal-unit settings (enable, numerator, denominator, reverse) as one UI
 * section. It is nested under the feedback section.
 */
namespace KsTuning
{
    public class ExtraEncoderUI : UiNode
    {
        #region Constructors and Destructor

        public ExtraEncoderUI(UiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            // All four values come from InternalUnit, whereas FeedbackUI reads the same-named
            // values from Unit. Each setting is watched in the WatchChildren call below.
            Enable = axisConfig.InternalUnit.Enable;
            Numerator = axisConfig.InternalUnit.Numerator;
            Denominator = axisConfig.InternalUnit.Denominator;
            Reverse = axisConfig.InternalUnit.Reverse;
            WatchChildren(Enable,
                    Numerator,
                    Denominator,
                    Reverse);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public Setting<bool> Enable { get; }

        public Setting<double> Numerator { get; }

        public Setting<double> Denominator { get; }

        public Setting<bool> Reverse { get; }

        #endregion Public Properties
    }
}
