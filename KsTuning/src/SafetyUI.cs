/*
 * Groups the axis's safety settings: the enable flags and values of the positive and negative soft
 * limits, and the two hardware limit sensors. Each sensor gets its own SensorEditNode for
 * difference reporting. All soft-limit settings and both sensors' inner settings are registered as
 * watched children of this node.
 */
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public class SafetyUI : UiNode
    {
        #region Constructors and Destructor

        public SafetyUI(UiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            EnablePositiveSoftLimit = axisConfig.EnablePositiveSoftLimit;
            EnableNegativeSoftLimit = axisConfig.EnableNegativeSoftLimit;
            PositiveSoftLimit = axisConfig.PositiveSoftLimit;
            NegativeSoftLimit = axisConfig.NegativeSoftLimit;
            NegativeLimit = axisConfig.NegativeLimit;
            PositiveLimit = axisConfig.PositiveLimit;
            // Each limit sensor gets its own edit node with this section as parent. The node
            // reports that sensor's difference tooltip separately from the other node.
            NegativeLimitNode = new SensorEditNode(this, NegativeLimit);
            PositiveLimitNode = new SensorEditNode(this, PositiveLimit);

            var configs = new List<ISettingState>
            {
                EnablePositiveSoftLimit,
                EnableNegativeSoftLimit,
                PositiveSoftLimit,
                NegativeSoftLimit,
            };

            // The positive sensor's inner settings are appended first, then the negative one's.
            // Union drops duplicates by default equality, so all twelve sensor fields are watched
            // alongside the four soft-limit settings.
            configs = configs.Union(PositiveLimit.InnerSettings).Union(NegativeLimit.InnerSettings).ToList();

            WatchChildren(configs.ToArray());
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public Setting<bool> EnablePositiveSoftLimit { get; }

        public Setting<bool> EnableNegativeSoftLimit { get; }

        public Setting<double> PositiveSoftLimit { get; }

        public Setting<double> NegativeSoftLimit { get; }

        public SensorConfig NegativeLimit { get; }

        public SensorConfig PositiveLimit { get; }

        public SensorEditNode NegativeLimitNode { get; }

        public SensorEditNode PositiveLimitNode { get; }

        #endregion Public Properties
    }
}
