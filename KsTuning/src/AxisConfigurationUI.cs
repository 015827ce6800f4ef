/*
 * Builds the configuration branch of one axis's settings tree. The constructor creates four
 * sections (feedback, safety, homing and motion) from the same axis config and registers each one
 * as a watched child of this node.
 */
namespace KsTuning
{
    public sealed class AxisConfigurationUI : UiNode
    {
        public AxisConfigurationUI(UiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            FeedbackUI = new FeedbackUI(this, axisConfig);
            SafetyUI = new SafetyUI(this, axisConfig);
            HomingUI = new HomingUI(this, axisConfig);
            MotionUI = new MotionUI(this, axisConfig);

            WatchChildren(FeedbackUI,
                 SafetyUI,
                 HomingUI,
                 MotionUI);
        }

        public FeedbackUI FeedbackUI { get; }

        /// <summary>
        /// Unlike the other three sections, this one can be replaced after construction. The setter
        /// raises PropertyChanged only when Equals reports a different instance.
        /// </summary>
        public SafetyUI SafetyUI
        {
            get => safetyUI;
            set
            {
                if (Equals(safetyUI, value)) return;
                safetyUI = value;
                RaisePropertyChanged(nameof(SafetyUI));
            }
        }

        private SafetyUI safetyUI; 
        public HomingUI HomingUI { get; }

        public MotionUI MotionUI { get; }
    }
}
