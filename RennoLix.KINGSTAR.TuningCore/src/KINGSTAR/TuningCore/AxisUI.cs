/*
 * Root node (no parent) for one axis. It holds the configuration and tuning subtrees plus the
 * index, alias and initial control mode settings. The set of watched children depends on
 * Prohibited: a prohibited axis watches only the three top-level settings, so the configuration
 * and tuning nodes stop contributing to this node's state.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisUI : UiNode
    {
        public AxisUI(IAxisConfig axisConfig) :base(null)
        {
            AxisConfigurationUI = new AxisConfigurationUI(this, axisConfig);
            TuningUI = new TuningUI(this, axisConfig);

            Index = axisConfig.Index;
            Alias = axisConfig.Alias;
            InitialControlMode = axisConfig.InitialControlMode;

            WatchAxis(axisConfig);

            // The watched set is rebuilt every time Prohibited changes; the handler is never
            // removed.
            axisConfig.Prohibited.ConfigChanged += (s, e) => WatchAxis(axisConfig);
        }

        void WatchAxis(IAxisConfig axisConfig)
        {
            if (axisConfig.Prohibited.ConfigValue)
            {
                WatchChildren(new ISettingState[]
                {
                Index, Alias, InitialControlMode,
                });
            }
            else
            {
                WatchChildren(new ISettingState[]
                {
                AxisConfigurationUI, TuningUI,
                Index, Alias, InitialControlMode,
                });
            }
        }

        public AxisConfigurationUI AxisConfigurationUI { get; }
        public TuningUI TuningUI { get; }
        public Setting<int> Index { get; }
        public Setting<int> Alias { get; }
        public Setting<McControlModeWrapper> InitialControlMode { get; }
    }
}
