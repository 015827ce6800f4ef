/*
 * Keeps the digital input and output variable lists of one module configuration in step with the
 * PLC global variables. Assigning writes the row's address into the variable's data block,
 * unassigning clears it, and deleting also removes the global object. When this configuration
 * broadcasts an index change, every listed variable's address is rewritten. Assigning a variable
 * removes every other row with the same name from all modules' lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class IoVarManager
    {
        public IoVarManager(AlFramework alframework, IModules modules, IModuleConfig config)
        {
            _alframework = alframework;
            _modules = modules;
            _config = config;
            DiVariables = new ObservableCollection<IoVar>();
            DoVariables = new ObservableCollection<IoVar>();

            // Messages from other configurations are ignored by comparing the sender with this
            // manager's config.
            Messenger.Default.Register<ModuleConfigIndexChanged>(this, a =>
            {
                if (a.Sender != _config)
                {
                    return;
                }

                // Union drops a variable found in both lists, so each is updated once.
                foreach (var ioVar in DiVariables.Union(DoVariables))
                {
                    ioVar.UpdateModuleEthercatIndex(a.Sender.IndexConfigVal);
                }
            });
        }

        public ObservableCollection<IoVar> DiVariables { get; private set; }
        public ObservableCollection<IoVar> DoVariables { get; private set; }

        private readonly IModules _modules;
        private readonly AlFramework _alframework;
        private readonly IModuleConfig _config;

        /// <summary>
        /// Returns the variable's former position, or -1 from IndexOf when it was not listed, so a
        /// caller can reinsert it. A PLC variable that no longer exists is skipped.
        /// </summary>
        public int UnassignIoVar(IoVar ioVar, IoType type)
        {
            var index = 0;
            if (type == IoType.Input)
            {
                index = DiVariables.IndexOf(ioVar);
                DiVariables.Remove(ioVar);
            }
            else
            {
                index = DoVariables.IndexOf(ioVar);
                DoVariables.Remove(ioVar);
            }

            var plcVar = _alframework.GetGlobalVariable(ioVar.VarName);
            plcVar?.SetDatablockAndRefresh(_alframework, "");
            return index;
        }

        public void AssignIoVar(IoVar ioVar, IoType type)
        {
            if (type == IoType.Input)
            {
                DiVariables.Add(ioVar);
            }
            else
            {
                DoVariables.Add(ioVar);
            }

            // Written before the duplicate sweep, which skips this same instance.
            _alframework.GetGlobalVariable(ioVar.VarName).SetDatablockAndRefresh(_alframework, ioVar.Address);

            removeSameNameFromLists(ioVar);
        }

        public void DeleteIoVar(IoVar ioVar, IoType type, bool refreshAfterDeleted)
        {
            UnassignIoVar(ioVar, type);

            if (_alframework.GetGlobalVariable(ioVar.VarName) != null)
            {
                _alframework.DeleteGlobalObject(ioVar.VarName);
            }

            // A caller deleting several variables can pass false and refresh once at the end.
            if (refreshAfterDeleted)
            {
                _alframework.RefreshGlobalVariables();
            }
        }


        private void removeSameNameFromLists(IoVar ioVar)
        {
            foreach (var manager in _modules.IoModules.Select(a => a.IoVarManager))
            {
                removeSameNameFromList(ioVar, manager.DiVariables);
                removeSameNameFromList(ioVar, manager.DoVariables);
            }
        }

        private static void removeSameNameFromList(IoVar ioVar, IList<IoVar> varList)
        {
            // Matches are collected first, because removing from the list while enumerating it
            // would throw. Names are compared ordinally and case-sensitively.
            List<IoVar> removeLater = new List<IoVar>();
            foreach (var inList in varList)
            {
                if (inList.VarName == ioVar.VarName && inList != ioVar)
                {
                    removeLater.Add(inList);
                }
            }

            foreach (var ioVarLater in removeLater)
            {
                varList.Remove(ioVarLater);
            }
        }
    }
}
