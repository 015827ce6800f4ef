/*
 * Exposes the home switch and the slave homing mode and offset for one axis. It adds an edit node
 * for the switch and watches the two homing settings together with every inner setting of the
 * switch.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{

    public class HomingUI : UiNode
    {
        public HomingUI(IUiNode parent, IAxisConfig axisConfig) : base(parent)
        {
            HomeSwitch = axisConfig.HomeSwitch;
            SlaveHomingMode = axisConfig.SlaveHomingMode;
            SlaveHomeOffset = axisConfig.SlaveHomeOffset;

            HomeSwitchEditNode = new SensorEditNode(this, HomeSwitch);

            IEnumerable<ISettingState> states = new List<ISettingState> {
            SlaveHomingMode,
            SlaveHomeOffset,
            };
            // Union removes duplicates, so a setting that appears in both sequences is watched
            // once.
            states = states.Union(HomeSwitch.InnerSettings);

            WatchChildren(states.ToArray());
        }

        public SwitchConfig HomeSwitch { get; }
        public Setting<int> SlaveHomingMode { get; }
        public Setting<double> SlaveHomeOffset { get; }

        public SensorEditNode HomeSwitchEditNode { get; }
    }
}
