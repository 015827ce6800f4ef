/*
 * Holds one IO module's DI and DO variable lists and keeps them in step with the global PLC
 * variables. Assigning adds a variable, writes its address into the matching global's data block
 * and removes entries of the same name from every module's lists. Unassigning removes it and sets
 * that data block to an empty string. A messenger subscription updates each variable's EtherCAT
 * index when this manager's own module config reports a new index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;

namespace KsTuning.RennoTo
{
    public class IoVarManager
    {
        IKLabData _writer;
        ISlaves _slaves;
        AlFramework _alframework;
        IModuleConfig _config;

        public IoVarManager(AlFramework alframework, ISlaves slaves, IKLabData writer, IModuleConfig config)
        {
            this._alframework = alframework;
            this._writer = writer;
            this._slaves = slaves;
            this._config = config;
            this.DiVariables = new ObservableCollection<IoVar>();
            this.DoVariables = new ObservableCollection<IoVar>();

            // Every manager receives every index-change message, so the sender check keeps other
            // modules' variables untouched.
            Messenger.Default.Register<ModuleConfigIndexChanged>(this, d =>
            {
                if (d.Sender != _config)
                {
                    return;
                }

                foreach (var x in DiVariables.Union(DoVariables))
                {
                    x.UpdateModuleEthercatIndex(d.Sender.IndexConfigVal);
                }
            });
        }

        /// <summary>
        /// Returns the variable's former position in its list, or -1 if it was not there; the
        /// global's data block is cleared only if the global exists.
        /// </summary>
        public int UnassignIoVar(IoVar ioVar, IoType type)
        {
            int index;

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

            var global = _alframework.GetGlobalVariable(ioVar.VarName);

            if (global != null)
            {
                global.SetDatablockAndRefresh(_alframework, "");
            }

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

            // Precondition: a global with this name must exist, since the lookup result is used
            // without a null check.
            _alframework.GetGlobalVariable(ioVar.VarName).SetDatablockAndRefresh(_alframework, ioVar.Address);
            // Runs after the add; the reference test below keeps ioVar itself while dropping other
            // entries with its name from all modules, this one included.
            this.removeSameNameFromLists(ioVar);
        }

        private void removeSameNameFromLists(IoVar ioVar)
        {
            var managers = this._slaves.GalvoDor.Select(d => d.IoVarManager);

            foreach (var manager in managers)
            {
                removeSameNameFromList(ioVar, manager.DiVariables);
                removeSameNameFromList(ioVar, manager.DoVariables);
            }
        }

        private static void removeSameNameFromList(IoVar ioVar, IList<IoVar> varList)
        {
            // Matches are collected first because removing from a list while enumerating it with
            // foreach throws.
            var toRemove = new List<IoVar>();

            foreach (var v in varList)
            {
                if (v.VarName == ioVar.VarName && v != ioVar)
                {
                    toRemove.Add(v);
                }
            }

            foreach (var v in toRemove)
            {
                varList.Remove(v);
            }
        }

        public ObservableCollection<IoVar> DiVariables { get; private set; }
        public ObservableCollection<IoVar> DoVariables { get; private set; }
    }
}
