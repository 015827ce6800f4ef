/*
 * Keeps the PLC project in step with cam profile changes. Each added, edited or removed profile
 * updates the matching global variable and HMI tree node, then regenerates code through the ST
 * processor. StartListening must be called to hook the detector's events.
 * PauseReactionsForLogicLab makes every handler ignore events until ResumeReactionsForLogicLab,
 * and ignored events are not replayed.
 */
using System;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class RennoToCamProfileChangeHandler : IKLabCamProfileChangeHandler
    {
        private readonly ICamProfileChangeDetector _camProfileChangeDetector;
        private readonly ICamObjectRepository _camObjectRepository;
        private readonly IStProcessor _stProcessor;
        private readonly IGlobalVariableManager _globalVariableManager;
        private readonly IHmiElementManager _hmiElementManager;

        private bool _isReactionsPaused;
        private bool _isStarted;

        public RennoToCamProfileChangeHandler(ICamProfileChangeDetector camProfileChangeDetector, ICamObjectRepository camObjectRepository, 
            IStProcessor stProcessor, IGlobalVariableManager globalVariableManager,
            IHmiElementManager hmiElementManager)
        {
            // Every dependency is required; a null argument throws ArgumentNullException at
            // construction.
            _camProfileChangeDetector = camProfileChangeDetector ?? throw new ArgumentNullException();
            _camObjectRepository = camObjectRepository ?? throw new ArgumentNullException();
            _stProcessor = stProcessor ?? throw new ArgumentNullException();
            _globalVariableManager = globalVariableManager ?? throw new ArgumentNullException();
            _hmiElementManager = hmiElementManager ?? throw new ArgumentNullException();
        }

        public void StartListening()
        {
            // The guard stops the handlers from being subscribed twice, which would run each
            // reaction twice per event.
            if (_isStarted)
                return;
            _isStarted = true;

            _camProfileChangeDetector.StartDetecting();
            _camProfileChangeDetector.ProfileAdded += camProfileAdded;
            _camProfileChangeDetector.ProfileRemoved += camPorfileRemoved;
            _camProfileChangeDetector.ProfileEdited += camProfileEdited;
            // A bulk reset is not handled; outside a pause it is only reported through KDebugger.
            _camProfileChangeDetector.ProfilesReset += (s, e) =>
            {
                if (!_isReactionsPaused)
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
            };
        }

        private void camProfileAdded(object sender, CamProfileAddedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            // The tree node is added first, and addCamTableToLogicLab sets its caption afterwards;
            // both the cam table code and the main code are rewritten.
            _hmiElementManager.HMIAddElement(ElementDef.tree1, ElementDef.node_CamTable, 
                ElementPath.CamTables, e.NewItem.Name, "", 0L);
            addCamTableToLogicLab(e.NewItem);
            _stProcessor.WriteKsCamTables();
            _stProcessor.WriteKsMain();
        }

        private void camProfileEdited(object sender, CamProfileEditedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            // An edit replaces the variable: the old one is deleted and rebuilt from the profile,
            // and only the cam table code is rewritten, not main.
            deleteGlobalVariable(e.Item.Name);
            addCamTableToLogicLab(e.Item);
            _stProcessor.WriteKsCamTables();
        }

        private void camPorfileRemoved(object sender, CamProfileRemovedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            deleteGlobalVariable(e.OldItem.Name);
            _stProcessor.WriteKsCamTables();
            _stProcessor.WriteKsMain();
        }

        private void deleteGlobalVariable(string name)
        {
            // A missing variable is reported, and no delete or refresh happens.
            if (_globalVariableManager.GetGlobalVariable(name) == null)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            _globalVariableManager.DeleteGlobalObject(name);
            _globalVariableManager.RefreshGlobalVariables();
        }

        private void addCamTableToLogicLab(ICamProfile camProfile)
        {
            CamTableHelper.AddCamTableGlobalVar(camProfile, _globalVariableManager);
            _globalVariableManager.RefreshGlobalVariables();
            CamTableHelper.SetTreeNodeCaption(camProfile, _camObjectRepository, _hmiElementManager);
        }

        /// <summary>
        /// While paused, add, edit and remove events are dropped and a reset is not reported.
        /// </summary>
        public void PauseReactionsForLogicLab() { _isReactionsPaused = true; }
        public void ResumeReactionsForLogicLab() { _isReactionsPaused = false; }
    }
}
