/*
 * Fills in the axis-specific rename steps by forwarding the tree-caption and global-variable work
 * to AxisHelper. Those calls use the config, slaves and framework captured at construction.
 */
using RennoLix.KINGSTAR.TuningCore;
namespace KsTuning.RennoTo
{
    /// <summary>
    /// Rename helper for axes, passing the tree caption and variable creation to AxisHelper.
    /// </summary>
    public class AxisCustomNameRefactorHelper : CustomNameRefactorHelperBase
    {
        /// <summary>
        /// The base constructor never receives the slaves, so this class keeps its own copies of
        /// all three values the AxisHelper calls need.
        /// </summary>
        AlFramework _alframework;
        IAxisConfig _axisConfig;
        ISlaves _slaves;

        public AxisCustomNameRefactorHelper(AlFramework alframework, ISlaves slaves, IKLabData rennotoData, IAxisConfig axisConfig)
            : base(alframework, rennotoData, axisConfig)
        {
            this._alframework = alframework;
            this._slaves = slaves;
            this._axisConfig = axisConfig;
        }

        protected override void SetTreeNodeCaption()
        {
            AxisHelper.SetTreeNodeCaption(this._axisConfig, this._slaves, this._alframework);
        }

        protected override void CreateGlobalVarAndSetTreeNodeCaption(bool refreshVars)
        {
            // The refreshVars flag passes through to AxisHelper unchanged.
            AxisHelper.CreateGlobalVarAndSetTreeNodeCaption(this._axisConfig, this._slaves, this._alframework, refreshVars);
        }
    }
}
