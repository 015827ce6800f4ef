/*
 * Supplies the axis-specific steps of the rename workflow in VarNameRefactorBase. The model name
 * is the axis config's CustomName value, the global variable and tree caption come from
 * AxisHelper, and renaming rewrites both the KsMain and KsAxes scripts. Each override is a single
 * delegated step, and the base class calls them in a fixed order.
 */
using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore.LogicLab
{
    public class AxisNameRefactor : VarNameRefactorBase
    {
        private readonly AlFramework _alframework;
        private readonly IStProcessor _stProcessor;
        private readonly IAxisConfig _axisConfig;
        private readonly IModules _modules;

        public AxisNameRefactor(IAxisConfig axisConfig, AlFramework alframework,
            IModules modules, IStProcessor stProcessor, AppCore.IKMessageBoxService messageBoxService)
            : base(alframework, messageBoxService)
        {
            _alframework = alframework;
            _modules = modules;
            _stProcessor = stProcessor;
            _axisConfig = axisConfig;
        }

        protected override void SetTreeNodeCaption()
        {
            AxisHelper.SetTreeNodeCaption(_axisConfig, _modules, _alframework);
        }

        protected override void CreateGlobalVar()
        {
            AxisHelper.AddAxisGlobalVar(_axisConfig, _alframework);
        }

        protected override string GetModelName()
        {
            return _axisConfig.CustomName.ConfigValue;
        }

        protected override void SetModelName(string name)
        {
            _axisConfig.CustomName.ConfigValue = name;
        }

        protected override void UpdateStScripts()
        {
            // RefactorCustomName calls this right after SetModelName has stored the new name, and
            // before the project is saved.
            _stProcessor.WriteKsMain();
            _stProcessor.WriteKsAxes();
        }
    }
}
