/*
 * Shared steps for renaming a module's custom name, with subclasses supplying the tree caption,
 * global variable creation and optional related-variable renames. RefactorCustomName rewrites
 * references through the framework, regenerates output and saves. RenameCustomName only replaces
 * the global object.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.AppCore;
using KScope;
using KsLanguage;
using MvvmValidation;

namespace KsTuning.RennoTo
{
    public abstract class CustomNameRefactorHelperBase
    {
        AlFramework _alframework;
        IKLabData _rennotoData;
        IModuleConfig _moduleConfig;

        public CustomNameRefactorHelperBase(AlFramework alframework, IKLabData rennotoData, IModuleConfig moduleConfig)
        {
            _alframework = alframework;
            _rennotoData = rennotoData;
            _moduleConfig = moduleConfig;
        }

        public bool RefactorCustomName(string newName)
        {
            // Read before any change, because the old name is needed both for the framework
            // refactor and for RenameRelatedVairables.
            var originalName = _moduleConfig.CustomNameConfigVal;

            // store HMI stuff that should be refreshed.
            var curElementPath = _alframework.HMIGetCurElementPath(ElementDef.tree1);
            var curElementName = _alframework.HMIGetCaption(ElementDef.tree1, curElementPath);
            var curWindowName = _alframework.GetCurrentWindowName();

            var isError = false;

            // If the framework reports an error, the module config has not been touched yet, so
            // returning false leaves the old name in place.
            AlFramework.SaveAndRefactorVariableName(_alframework, originalName, newName, out isError);

            if (isError)
                return false;

            _moduleConfig.CustomName.ConfigValue = newName;
            SetTreeNodeCaption();
            RenameRelatedVairables(originalName, newName);

            // Refresh and regeneration run only after the config, caption and related variables
            // hold the new name; the project is saved last.
            _alframework.RefreshGlobalVariables();
            _rennotoData.WriteKsMain();
            _rennotoData.WriteKsAxes();
            _alframework.Save();

            if (!string.IsNullOrEmpty(curWindowName) && !string.IsNullOrEmpty(curElementName))
                _alframework.OpenWindowAsync(curWindowName, curElementName);

            return true;
        }

        public void RenameCustomName(string newName)
        {
            // Unlike RefactorCustomName, references are not rewritten and nothing is saved or
            // regenerated: the old global is deleted and the subclass recreates it under the new
            // name.
            _alframework.DeleteGlobalObject(_moduleConfig.CustomNameConfigVal);

            _moduleConfig.CustomName.ConfigValue = newName;

            CreateGlobalVarAndSetTreeNodeCaption(true);
        }

        protected virtual void RenameRelatedVairables(string originalName, string newName)
        {

        }

        protected abstract void CreateGlobalVarAndSetTreeNodeCaption(bool refreshVars);

        protected abstract void SetTreeNodeCaption();
    }
}
