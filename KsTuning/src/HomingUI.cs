/*
 * Collects the axis's homing settings into one UI section. These are the velocity limits,
 * acceleration and deceleration, the homing mode, slave homing mode and direction, and the home
 * switch sensor. The scalar settings and every inner setting of the switch are all registered as
 * watched children. A separate SensorEditNode reports differences in the switch's sensor
 * assignment.
 */
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public class HomingUI : UiNode
    {
        #region Constructors and Destructor

        public HomingUI(UiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            HomingSwitch = axisConfig.HomingSwitch;
            HomingMaximumVelocity = axisConfig.HomingMaximumVelocity;
            HomingMinimumVelocity = axisConfig.HomingMinimumVelocity;
            HomingAcceleration = axisConfig.HomingAcceleration;
            HomingDeceleration = axisConfig.HomingDeceleration;
            SlaveHomingMode = axisConfig.SlaveHomingMode;
            HomingMode = axisConfig.HomingMode;
            HomingDirection = axisConfig.HomingDirection;
            // The edit node watches only some of the switch's fields and builds its own difference
            // tooltip. It is a separate child alongside the watched settings.
            HomeSwitchEditNode = new SensorEditNode(this, HomingSwitch);

            // This list holds only the scalar homing settings. The switch is a SensorConfig rather
            // than a single setting, so its parts are added below.
            var configs = new List<ISettingState>
            {
                HomingMaximumVelocity,
                HomingMinimumVelocity,
                HomingAcceleration,
                HomingDeceleration,
                SlaveHomingMode,
                HomingMode,
                HomingDirection
            };

            // Union appends the switch's six inner settings and drops duplicates by default
            // equality. Changes to any sensor field are therefore watched directly by this node.
            configs = configs.Union(HomingSwitch.InnerSettings).ToList();
            WatchChildren(configs.ToArray());
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public SensorConfig HomingSwitch { get; }

        public Setting<double> HomingMaximumVelocity { get; }

        public Setting<double> HomingMinimumVelocity { get; }

        public Setting<double> HomingAcceleration { get; }

        public Setting<double> HomingDeceleration { get; }

        public Setting<int> SlaveHomingMode { get; }

        public Setting<HomingModeWrapper> HomingMode { get; }

        public Setting<MC_DirectionWrapper> HomingDirection { get; }

        public SensorEditNode HomeSwitchEditNode { get; }

        #endregion Public Properties
    }
}
