/*
 * Groups the feedback, safety, homing and motion setting nodes for one axis under this node. All
 * four are built from the same axis config, and WatchChildren registers them so that this node's
 * state follows theirs. SafetyUI is the only one of them that can be replaced after construction.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public sealed class AxisConfigurationUI : UiNode
    {
        SafetyUI safetyUI;

        public AxisConfigurationUI(IUiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            FeedbackUI = new FeedbackUI(this, axisConfig);
            SafetyUI = new SafetyUI(this, axisConfig);
            HomingUI = new HomingUI(this, axisConfig);
            MotionUI = new MotionUI(this, axisConfig);

            WatchChildren(new ISettingState[]
            {
            FeedbackUI, SafetyUI, HomingUI, MotionUI
            });
        }

        public FeedbackUI FeedbackUI { get; }
        public SafetyUI SafetyUI
        {
            get => safetyUI;
            set
            {
                // A change notification is raised only when a different instance is assigned.
                if (Equals(safetyUI, value))
                    return;

                safetyUI = value;
                RaisePropertyChanged(nameof(SafetyUI));
            }
        }
        public HomingUI HomingUI { get; }
        public MotionUI MotionUI { get; }
    }
}
