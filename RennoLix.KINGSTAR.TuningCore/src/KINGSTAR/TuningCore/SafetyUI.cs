/*
 * Exposes the soft-limit enables and positions and the two hard-limit switches for one axis. It
 * adds an edit node per switch and watches the four soft-limit settings together with both
 * switches' inner settings. The downloader writes the soft limits directly, while it disables the
 * hard-limit switches first and enables them only after all other settings have been written.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SafetyUI : UiNode
    {
        public SafetyUI(IUiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            EnablePositiveSoftLimit = axisConfig.EnablePositiveSoftLimit;
            EnableNegativeSoftLimit = axisConfig.EnableNegativeSoftLimit;

            PositiveSoftLimit = axisConfig.PositiveSoftLimit;
            NegativeSoftLimit = axisConfig.NegativeSoftLimit;

            NegativeLimit = axisConfig.NegativeLimit;
            PositiveLimit = axisConfig.PositiveLimit;

            NegativeLimitNode = new SensorEditNode(this, NegativeLimit);
            PositiveLimitNode = new SensorEditNode(this, PositiveLimit);

            IEnumerable<ISettingState> states = new List<ISettingState> {
            EnablePositiveSoftLimit,
            EnableNegativeSoftLimit,

            PositiveSoftLimit,
            NegativeSoftLimit,
            };
            // Union removes duplicates across the soft-limit list and both switches, so no setting
            // is watched twice.
            states = states.Union(PositiveLimit.InnerSettings);
            states = states.Union(NegativeLimit.InnerSettings);

            WatchChildren(states.ToArray());
        }

        // Soft limit enable
        public Setting<bool> EnablePositiveSoftLimit { get; }
        public Setting<bool> EnableNegativeSoftLimit { get; }
        // Soft limit positions
        public Setting<double> PositiveSoftLimit { get; }
        public Setting<double> NegativeSoftLimit { get; }
        
        // hard limit
        public SwitchConfig NegativeLimit { get; }
        public SwitchConfig PositiveLimit { get; }

        public SensorEditNode NegativeLimitNode { get; }
        public SensorEditNode PositiveLimitNode { get; }
    }
}
