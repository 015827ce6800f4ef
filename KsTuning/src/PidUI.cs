/*
 * Holds one PID configuration's twelve settings as a node under a parent UiNode, taking each
 * setting from a PidConfig when it is built and passing all of them to WatchChildren so that a
 * difference in any of them marks this node. Later, ResetConfigValuesToDefault overwrites the
 * values of those same settings from a Pid object. The properties are get-only, so the set of
 * settings is fixed once construction ends, and only their values change after that.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    /// <summary>
    /// Wraps one PidConfig's settings for display and diff tracking.
    /// </summary>
    public class PidUI : UiNode
    {
        #region Constructors and Destructor

        /// <summary>
        /// The base constructor receives the parent first. The body then fills the twelve
        /// properties and only afterwards passes them to WatchChildren, because that call is given
        /// the property values and so must come after every assignment.
        /// </summary>
        public PidUI(UiNode parent, PidConfig pidConfig) : base(parent)
        {
            // Each property takes the same-named setting from pidConfig with a matching type: ten
            // are double settings and two are bool settings.
            ProportionalGain = pidConfig.ProportionalGain;
            DerivativeGain = pidConfig.DerivativeGain;                    
            AccelerationFeedforwardGain = pidConfig.AccelerationFeedforwardGain;                    
            DecelerationFeedforwardGain = pidConfig.DecelerationFeedforwardGain;                    
            VelocityFeedforwardGain = pidConfig.VelocityFeedforwardGain;                    
            IntegralGain = pidConfig.IntegralGain;                    
            DerivativeUseInternalPosition = pidConfig.DerivativeUseInternalPosition;                    
            IntegralGainReducedOnly = pidConfig.IntegralGainReducedOnly;                    
            ReducedGainDelay = pidConfig.ReducedGainDelay;                    
            ReducedGainFactor = pidConfig.ReducedGainFactor;                    
            IntegralErrorLimit = pidConfig.IntegralErrorLimit;                    
            FeedbackDelay = pidConfig.FeedbackDelay;                    
            // JerkFeedforwardGain is neither exposed nor watched here, so its differences never
            // mark this node.
            WatchChildren(ProportionalGain,
                    DerivativeGain,
                    AccelerationFeedforwardGain,
                    DecelerationFeedforwardGain,
                    VelocityFeedforwardGain,
                    IntegralGain,
                    DerivativeUseInternalPosition,
                    IntegralGainReducedOnly,
                    ReducedGainDelay,
                    ReducedGainFactor,
                    IntegralErrorLimit,
                    FeedbackDelay);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        /// <summary>
        /// This and every other property here is get-only, so it is assigned only in the
        /// constructor above.
        /// </summary>
        public Setting<double> ProportionalGain { get; }

        public Setting<double> DerivativeGain { get; }

        public Setting<double> AccelerationFeedforwardGain { get; }

        public Setting<double> DecelerationFeedforwardGain { get; }

        public Setting<double> VelocityFeedforwardGain { get; }

        public Setting<double> IntegralGain { get; }

        /// <summary>
        /// This is one of the two bool settings and is handled like the double ones in both the
        /// constructor and the reset.
        /// </summary>
        public Setting<bool> DerivativeUseInternalPosition { get; }

        public Setting<bool> IntegralGainReducedOnly { get; }

        public Setting<double> ReducedGainDelay { get; }

        public Setting<double> ReducedGainFactor { get; }

        public Setting<double> IntegralErrorLimit { get; }

        public Setting<double> FeedbackDelay { get; }

        #endregion Public Properties
        /// <summary>
        /// Writes both the saved value and the input value for each field from the given Pid;
        /// JerkFeedforwardGain is not reset.
        /// </summary>
        public void ResetConfigValuesToDefault(Pid pid)
        {
	        // Each call reads the same-named member of pid, in the same order as the constructor.
	        // A new field added to the class must appear here, in the constructor and in the
	        // WatchChildren list, or it will be left out of either the reset or the tracking.
	        ProportionalGain.SetConfigAndInput(pid.ProportionalGain);
	        DerivativeGain.SetConfigAndInput(pid.DerivativeGain);                    
	        AccelerationFeedforwardGain.SetConfigAndInput(pid.AccelerationFeedforwardGain);                    
	        DecelerationFeedforwardGain.SetConfigAndInput(pid.DecelerationFeedforwardGain);                    
	        VelocityFeedforwardGain.SetConfigAndInput(pid.VelocityFeedforwardGain);                    
	        IntegralGain.SetConfigAndInput(pid.IntegralGain);                    
	        DerivativeUseInternalPosition.SetConfigAndInput(pid.DerivativeUseInternalPosition);
	        IntegralGainReducedOnly.SetConfigAndInput(pid.IntegralGainReducedOnly);                    
	        ReducedGainDelay.SetConfigAndInput(pid.ReducedGainDelay);                    
	        ReducedGainFactor.SetConfigAndInput(pid.ReducedGainFactor);                    
	        IntegralErrorLimit.SetConfigAndInput(pid.IntegralErrorLimit);                    
	        // FeedbackDelay is the last of the twelve settings, which matches the end of the
	        // WatchChildren list.
	        FeedbackDelay.SetConfigAndInput(pid.FeedbackDelay);
        }
    }
}
