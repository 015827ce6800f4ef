/*
 * Keeps the PLC project in step with the slave lists and module configs. Adding an axis or IO
 * module adds a tree node and a global variable, removing one deletes the global, and config edits
 * regenerate KsAxes or KsMain. StartListening wires anonymous handlers once, and they cannot be
 * detached. PauseReactionsForLogicLab and ResumeReactionsForLogicLab toggle a shared flag that
 * every handler checks first. Events arriving while paused are dropped, not queued, and nothing is
 * replayed on resume.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.AppCore;
using KScope;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace KsTuning.RennoTo
{
    public class SlavesConfigChangeHandler : ISlavesConfigChangeHandler
    {
        private readonly IKLabData _rennotoData;
        private readonly ISlaves _slaves;
        private readonly AlFramework _alframework;
        private readonly AxisConfigs _axisConfigs;
        private readonly IoConfigs _ioConfigs;

        /// <summary>
        /// _isStarted makes StartListening idempotent, so a second call does not attach duplicate
        /// handlers that would run every reaction twice.
        /// </summary>
        private bool _isStarted = false;
        private bool _isReactionsPaused = false;

        public SlavesConfigChangeHandler(
            ISlaves slaves,
            AxisConfigs axisConfigs,
            IoConfigs ioConfigs,
            IKLabData rennotoData,
            AlFramework alframework)
        {
            _slaves = slaves;
            _rennotoData = rennotoData;
            _alframework = alframework;
            _axisConfigs = axisConfigs;
            _ioConfigs = ioConfigs;
        }

        public void StartListening()
        {
            if (_isStarted)
                return;

            _isStarted = true;

            #region Axes

            _slaves.Axes.CollectionChanged += (s, e) =>
            {
                if (!_isReactionsPaused)
                {
                    // Only Add and Remove are handled; Replace, Move or Reset reach
                    // KDebugger.ThrowExceptionIfDebugOrUnitTest and are not otherwise acted on.
                    if (e.Action == NotifyCollectionChangedAction.Add)
                        axisAdded(e);
                    else if (e.Action == NotifyCollectionChangedAction.Remove)
                        axisRemoved(e);
                    else
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                }
            };

            _slaves.GalvoDor.CollectionChanged += (s, e) =>
            {
                if (!_isReactionsPaused)
                {
                    if (e.Action == NotifyCollectionChangedAction.Add)
                        ioAdded(e);
                    else if (e.Action == NotifyCollectionChangedAction.Remove)
                        ioRemoved(e);
                    else
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                }
            };

            _axisConfigs.ModuleConfigChanged += (s, e) =>
            {
                if (!_isReactionsPaused)
                {
                    // Axis config edits regenerate KsAxes, whereas IO config edits below
                    // regenerate KsMain.
                    _rennotoData.WriteKsAxes();

                    // On an Index change, the global named by the module's current custom name
                    // gets an init value rebuilt from the new index; a missing variable is
                    // skipped.
                    if (e.SettingName == "Index")
                    {
                        var plcVar = _alframework.GetGlobalVariable(e.ModuleConfig.CustomName.ConfigValue);
                        if (plcVar != null)
                        {
                            plcVar.SetInitValue(AxisHelper.GetAxisVarInitValue(e.ModuleConfig.Index.ConfigValue));
                        }
                    }
                }
            };

            #endregion // Axes

            #region GalvoDor

            _ioConfigs.ModuleConfigChanged += (s, e) =>
            {
                if (!_isReactionsPaused)
                {
                    _rennotoData.WriteKsMain();

                    if (e.SettingName == "Index")
                    {
                        var plcVar = _alframework.GetGlobalVariable(e.ModuleConfig.CustomName.ConfigValue);
                        if (plcVar != null)
                        {
                            plcVar.SetInitValue(IoHelper.GetIoVarInitValue(e.ModuleConfig.Index.ConfigValue));
                        }
                    }
                }
            };

            #endregion // GalvoDor
        }

        private void axisAdded(NotifyCollectionChangedEventArgs e)
        {
            // Each handler expects one item per event; if the count differs and the debugger call
            // returns, only the first item is processed.
            if (e.NewItems.Count != 1)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }

            var newAxisCamp = ((AxisCamp)e.NewItems[0]);

            // The tree node is added first, then the global variable is created with a caption
            // refresh, and only then are KsAxes and KsMain regenerated.
            _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_Axis, ElementPath.Axes,
                newAxisCamp.AxisConfig.CustomName.ConfigValue);

            AxisHelper.CreateGlobalVarAndSetTreeNodeCaption(newAxisCamp.AxisConfig, _slaves, _alframework, true);

            _rennotoData.WriteKsAxes();
            _rennotoData.WriteKsMain();
        }

        private void axisRemoved(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems.Count != 1)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }

            var deletedAxisCamp = ((AxisCamp)e.OldItems[0]);

            // Count is read after the removal, so removing the last axis switches to the emptypage
            // window.
            if (_slaves.Axes.Count == 0)
                _alframework.OpenWindow("emptypage");

            _alframework.DeleteGlobalObject(deletedAxisCamp.AxisVM.CustomName);

            _rennotoData.WriteKsAxes();
            _rennotoData.WriteKsMain();
        }

        private void ioAdded(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems.Count != 1)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }

            var newIoCamp = ((IoCamp)e.NewItems[0]);

            _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_IO, ElementPath.GalvoDor,
                newIoCamp.IoVM.CustomName);

            IoHelper.CreateGlobalVarAndSetTreeNodeCaption(newIoCamp.IoConfig, _slaves, _alframework, true);

            // Adding an IO module regenerates only KsMain, not KsAxes.
            _rennotoData.WriteKsMain();
        }

        private void ioRemoved(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems.Count != 1)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }

            var deletedIoCamp = ((IoCamp)e.OldItems[0]);

            // As in axisRemoved, the emptypage switch uses the list count after removal; here only
            // KsMain is regenerated, before the IO variables are released.
            if (_slaves.GalvoDor.Count == 0)
                _alframework.OpenWindow("emptypage");

            _alframework.DeleteGlobalObject(deletedIoCamp.IoVM.CustomName);

            _rennotoData.WriteKsMain();

            // Inputs and then outputs are unassigned from ToList snapshots, so changes
            // UnassignIoVar makes to DiVariables or DoVariables do not disturb the loops.
            foreach (var ioVar in deletedIoCamp.IoVarManager.DiVariables.ToList())
            {
                deletedIoCamp.IoVarManager.UnassignIoVar(ioVar, IoType.Input);
            }

            foreach (var ioVar in deletedIoCamp.IoVarManager.DoVariables.ToList())
            {
                deletedIoCamp.IoVarManager.UnassignIoVar(ioVar, IoType.Output);
            }
        }

        public void PauseReactionsForLogicLab()
        {
            _isReactionsPaused = true;
        }

        public void ResumeReactionsForLogicLab()
        {
            _isReactionsPaused = false;
        }
    }
}
