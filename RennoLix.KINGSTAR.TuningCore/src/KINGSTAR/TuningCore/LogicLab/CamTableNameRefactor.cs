/*
 * Supplies the cam-table steps of the rename workflow in VarNameRefactorBase. The model name is
 * the cam profile's Name property, the global variable and tree caption come from CamTableHelper,
 * with the caption also using the cam object repository. Unlike the axis and IO versions, renaming
 * rewrites only the cam tables script and not KsMain.
 */
using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore.LogicLab
{
    public class CamTableNameRefactor : VarNameRefactorBase
    {
        private readonly AlFramework _alframework;
        private readonly ICamProfile _camProfile;
        private readonly ICamObjectRepository _camObjectRepository;
        private readonly IStProcessor _stProcessor;

        public CamTableNameRefactor(ICamProfile camProfile, AlFramework alframework,
            IStProcessor stProcessor, ICamObjectRepository camObjectRepository,
            AppCore.IKMessageBoxService messageBoxService)
            : base(alframework, messageBoxService)
        {
            _alframework = alframework;
            _camProfile = camProfile;
            _stProcessor = stProcessor;
            _camObjectRepository = camObjectRepository;
        }

        protected override void CreateGlobalVar()
        {
            CamTableHelper.AddCamTableGlobalVar(_camProfile, _alframework);
        }

        protected override string GetModelName()
        {
            return _camProfile.Name;
        }

        protected override void SetModelName(string name)
        {
            _camProfile.Name = name;
        }

        protected override void SetTreeNodeCaption()
        {
            CamTableHelper.SetTreeNodeCaption(_camProfile, _camObjectRepository, _alframework);
        }

        protected override void UpdateStScripts()
        {
            // Called by RefactorCustomName after SetModelName, so it runs once the profile already
            // carries the new name.
            _stProcessor.WriteKsCamTables();
        }
    }
}
