/*
 * Reacts to axis and IO module configuration changes by keeping the PLC project aligned. Adding a
 * module creates its HMI tree node and global variable, removing one deletes that variable, and an
 * index change rewrites the variable's init value. Axis events regenerate both axis and main code
 * through the ST processor, and IO events regenerate only main. A UI control mode message also
 * triggers axis code regeneration, and pausing makes every handler ignore events until resumed.
 */
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class RennoToSlavesConfigChangeHandler : IKLabSlavesConfigChangeHandler
    {
        private readonly IStProcessor _stProcessor;
        private readonly ISlavesConfigChangeDetector _slavesConfigChangeDetector;
        private readonly IModules _modules;
        private readonly AlFramework _alframework;
        private bool _isStarted;
        private bool _isReactionsPaused;

        public RennoToSlavesConfigChangeHandler(ISlavesConfigChangeDetector slavesConfigChangeDetector, IModules modules,
            IStProcessor stProcessor, AlFramework alframework)
        {
            _slavesConfigChangeDetector = slavesConfigChangeDetector;
            _modules = modules;
            _stProcessor = stProcessor;
            _alframework = alframework;
        }

        public void StartListening()
        {
            if (_isStarted)
                return;
            // The flag guards against subscribing twice to the detector events and the messenger.
            _isStarted = true;

            _slavesConfigChangeDetector.StartDetecting();
            _slavesConfigChangeDetector.AxisAdded += axisAdded;
            _slavesConfigChangeDetector.AxisRemoved += axisRemoved;
            _slavesConfigChangeDetector.AxisModified += axisModified;

            _slavesConfigChangeDetector.IoAdded += ioAdded;
            _slavesConfigChangeDetector.IoRemoved += ioRemoved;
            _slavesConfigChangeDetector.IoModified += ioModified;
            // Bulk resets of axes or IO modules are not handled; outside a pause they are only
            // reported through KDebugger.
            _slavesConfigChangeDetector.AxesReset += (s, e) =>
            {
                if (!_isReactionsPaused)
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
            };
            _slavesConfigChangeDetector.IoModulesReset += (s, e) =>
            {
                if (!_isReactionsPaused)
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
            };

            // MvvmLight's default messenger delivers each SelectedUiControlModeChanged message
            // here, and axis code is rewritten unless reactions are paused.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register(this, (SelectedUiControlModeChanged x) =>
            {
                if (_isStarted && !_isReactionsPaused)
                    _stProcessor.WriteKsAxes();
            });
        }

        private void axisModified(object sender, ModuleConfigChangedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            _stProcessor.WriteKsAxes();
            _stProcessor.WriteKsMain();

            // Only an Index change touches the variable: it is looked up by the module's custom
            // name and its init value rebuilt, so index 5 becomes "(Axis_Id := 5)"; if no variable
            // has that name, nothing changes.
            if (e.SettingName == "Index")
            {
                PlcVar indexVar = _alframework.GetGlobalVariable(e.ModuleConfig.CustomName.ConfigValue);
                if (indexVar != null)
                    indexVar.SetInitValue(AxisHelper.GetAxisVarInitValue(e.ModuleConfig.Index.ConfigValue));
            }
        }
        
        private void ioModified(object sender, ModuleConfigChangedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            _stProcessor.WriteKsMain();
            
            // Follows the same Index rule as for axes, with Module_Id in the init value.
            if (e.SettingName == "Index")
            {
                PlcVar indexVar = _alframework.GetGlobalVariable(e.ModuleConfig.CustomName.ConfigValue);
                if (indexVar != null)
                    indexVar.SetInitValue(IoHelper.GetIoVarInitValue(e.ModuleConfig.Index.ConfigValue));
            }
        }

        private void axisAdded(object sender, AxisAddedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            AxisCamp axisCamp = e.NewAxis;
            // Runs in this order: tree node, global variable, refresh, caption, then code
            // generation; SetTreeNodeCaption locates the node from the axis's list position.
            _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_Axis, 
                ElementPath.Axes, axisCamp.AxisConfig.CustomName.ConfigValue, "", 0L);
            AxisHelper.AddAxisGlobalVar(axisCamp.AxisConfig, _alframework);
            _alframework.RefreshGlobalVariables();
            AxisHelper.SetTreeNodeCaption(axisCamp.AxisConfig, _modules, _alframework);
            _stProcessor.WriteKsAxes();
            _stProcessor.WriteKsMain();
        }

        private void axisRemoved(object sender, AxisRemovedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            AxisCamp axisCamp = e.OldAxis;

            // When no axes remain, the empty page window is opened.
            if (_modules.Axes.Count == 0)
            {
                _alframework.OpenWindow("emptypage", "", "");
            }

            // The variable is deleted by the view model's custom name, not the config's.
            _alframework.DeleteGlobalObject(axisCamp.AxisVM.CustomName);
            _alframework.RefreshGlobalVariables();
            _stProcessor.WriteKsAxes();
            _stProcessor.WriteKsMain();
        }

        private void ioAdded(object sender, IoAddedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            IoCamp ioCamp = e.NewIo;
            _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_IO,
                ElementPath.IoModules, ioCamp.IoVM.CustomName, "", 0L);
            IoHelper.AddIoGlobalVar(ioCamp.IoConfig, _alframework);
            _alframework.RefreshGlobalVariables();
            IoHelper.SetTreeNodeCaption(ioCamp.IoConfig, _modules, _alframework);
            _stProcessor.WriteKsMain();
        }

        private void ioRemoved(object sender, IoRemovedEventArgs e)
        {
            if (_isReactionsPaused)
                return;

            IoCamp ioCamp = e.OldIo;

            // When no IO modules remain, the empty page window is opened.
            if (_modules.IoModules.Count == 0)
            {
                _alframework.OpenWindow("emptypage", "", "");
            }

            _alframework.DeleteGlobalObject(ioCamp.IoVM.CustomName);
            _alframework.RefreshGlobalVariables();
            _stProcessor.WriteKsMain();

            // Make sure all IoVars are unassigned
            foreach (IoVar ioVar in ioCamp.IoVarManager.DiVariables.ToList())
            {
                // Both loops iterate over ToList copies instead of the live DI and DO collections
                // while unassigning.
                ioCamp.IoVarManager.UnassignIoVar(ioVar, IoType.Input);
            }

            foreach (IoVar ioVar in ioCamp.IoVarManager.DoVariables.ToList())
            {
                ioCamp.IoVarManager.UnassignIoVar(ioVar, IoType.Output);
            }
        }

        /// <summary>
        /// Pausing only sets the flag that each handler checks; events arriving in the meantime are
        /// dropped, not queued.
        /// </summary>
        public void PauseReactionsForLogicLab() { _isReactionsPaused = true; }
        public void ResumeReactionsForLogicLab() { _isReactionsPaused = false; }
    }
}
