/*
 * Holds the velocity and torque PID sections of one axis. Both are built from the axis config and
 * watched as children of this node.
 */
namespace KsTuning
{
    /// <summary>
    /// Represents all the tuning values for the axis.
    /// </summary>
    public sealed class TuningUI : UiNode
    {
        private PidUI velocityPid;
        private PidUI torquePid;

        #region Constructors and Destructor

        public TuningUI(UiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            // Assigning through the setters raises PropertyChanged for each PID section during
            // construction, since the backing fields start out null.
            VelocityPid = new PidUI(this, axisConfig.VelocityPid);
            TorquePid = new PidUI(this, axisConfig.TorquePid);

            WatchChildren(VelocityPid,
                    TorquePid);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public PidUI VelocityPid
        {
            get => velocityPid;
            set
            {
                // The setter does nothing when Equals reports the same value, so re-assigning the
                // current instance raises no notification. TorquePid below uses the same pattern.
                if (Equals(velocityPid, value)) return;
                velocityPid = value;
                RaisePropertyChanged(nameof(VelocityPid));
            }
        }

        public PidUI TorquePid
        {
            get => torquePid;
            set
            {
                if (Equals(torquePid, value)) return;
                torquePid = value;
                RaisePropertyChanged(nameof(TorquePid));
            }
        }
        #endregion Public Properties
    }
}
