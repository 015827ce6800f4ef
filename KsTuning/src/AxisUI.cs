/*
 * Root of one axis's settings tree. It pairs a configuration branch and a tuning branch built from
 * the same axis config, and also watches the axis index setting.
 */
using RennoLix.KINGSTAR.Class;
using System;

namespace KsTuning
{
    public class AxisUI : UiNode
    {
        #region Constructors and Destructor

        /// <summary>
        /// The null parent makes this node the top of its tree. The child sections below receive
        /// this node as their parent.
        /// </summary>
        public AxisUI(IAxisConfig axisConfig) : base(null)
        {
            AxisConfigurationUI = new AxisConfigurationUI(this, axisConfig);
            TuningUI = new TuningUI(this, axisConfig);
            Index = axisConfig.Index;

            WatchChildren(AxisConfigurationUI,
                TuningUI,
                Index);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public AxisConfigurationUI AxisConfigurationUI { get; }

        public TuningUI TuningUI { get; }

        public Setting<int> Index { get; }

        #endregion Public Properties
    }
}
