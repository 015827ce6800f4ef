/*
 * Exposes the axis config's second-encoder numerator, denominator and invert settings under a
 * parent node and watches them. AxisDownloader copies these same three values to the axis's
 * SecondEncoder.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ExtraEncoderUI : UiNode
    {
        public ExtraEncoderUI(IUiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            this.Numerator = axisConfig.SecondEncoder.Numerator;
            this.Denominator = axisConfig.SecondEncoder.Denominator;
            this.Invert = axisConfig.SecondEncoder.Invert;

            WatchChildren(new ISettingState[] {
            Numerator,
            Denominator,
            Invert,
            });
        }

        public Setting<double> Numerator { get; }
        public Setting<double> Denominator { get; }
        public Setting<bool> Invert { get; }
    }
}
