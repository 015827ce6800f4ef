using System.Windows;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore.LogicLab
{
    /// <summary>
    /// Template for renaming a model object's PLC variable. Subclasses supply the name accessors
    /// plus the script, global variable and tree updates.
    /// </summary>
    public abstract class VarNameRefactorBase
    {
        private readonly AlFramework _alframework;
        private readonly IKMessageBoxService _messageBoxService;

        protected abstract void CreateGlobalVar();

        protected abstract void SetTreeNodeCaption();

        protected abstract string GetModelName();

        protected abstract void SetModelName(string name);

        protected abstract void UpdateStScripts();

        protected VarNameRefactorBase(AlFramework alframework, IKMessageBoxService messageBoxService)
        {
            _alframework = alframework;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Returns false when the environment reports a refactor error, before the model name is
        /// touched.
        /// </summary>
        public bool RefactorCustomName(string newName)
        {
            // (1) get current info, 
            string currentSelItemCaption = _alframework.HMIGetCaption(ElementDef.tree1,
                _alframework.HMIGetCurElementPath(ElementDef.tree1));
            // Captured before the rename so the same window can be reopened afterwards.
            string curWindowName = _alframework.GetCurrentWindowName();

            // (2) refactor variable name
            var oldName = GetModelName();

            // let system automatically complete all refactors at once,
            // to avoid repeated complie.
            bool isError;
            AlFramework.SaveAndRefactorVariableName(_alframework, oldName, newName, _messageBoxService, out isError);
            if ( isError ) return false;

            // (3) recall related object save function, to save st script
            SetModelName(newName);
            // The model name is set first, so the scripts are rewritten after the new name is in
            // place.
            UpdateStScripts();

            // (4) save .alscope
            _alframework.Save();

            // (5) refresh global variable and root node view,
            SetTreeNodeCaption();
            // Subclass hook that runs after the save. IoNameRefactor uses it for related DI and DO
            // variables.
            RenameRelatedVairables(oldName, newName);

            _alframework.RefreshGlobalVariables();

            // (6) refresh current node view
            if (!string.IsNullOrEmpty(curWindowName) && !string.IsNullOrEmpty(currentSelItemCaption))
            {
                // Skipped when either captured value is empty.
                _alframework.OpenWindowAsync(curWindowName, currentSelItemCaption, "");
            }

            return true;
        }

        /// <summary>
        /// Unlike RefactorCustomName, this deletes and recreates the global variable. It does not
        /// refactor references, rewrite scripts or save.
        /// </summary>
        public void RenameCustomName(string newName)
        {
            var oldName = GetModelName();

            // delete old variable in global variable
            _alframework.DeleteGlobalObject( oldName );
            // create new variable in global variable
            SetModelName( newName );
            // Runs after SetModelName, so the global variable is created under the new name.
            CreateGlobalVar();

            // (5) refresh global variable and root node view,
            SetTreeNodeCaption();
            _alframework.RefreshGlobalVariables();
        }

        protected virtual void RenameRelatedVairables(string originalName, string newName)
        {
        }
    }
}
