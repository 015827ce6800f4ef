/*
 * Mirrors changes in the Modbus slave variable repository into the global variable list. Adds,
 * removes, edits to monitored properties and renames each delete and/or add the matching global
 * variable and then refresh the global variables. StartListening attaches handlers to the existing
 * variables and to the collection view. It attaches to the collection again whenever the
 * repository raises PropertyChanged. While paused, no changes are forwarded, but newly added
 * variables are still subscribed.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class RennoToModbusSlaveVarChangeHandler : IKLabModbusSlaveVarChangeHandler
    {
        private readonly IModbusSlaveVariableRepository _variableRepository;
        private readonly IGlobalVariableManager _globalVariableManager;

        /// <summary>
        /// Set by PauseReactionsForLogicLab and cleared by Resume. While true, the handlers skip
        /// global-variable updates and unexpected collection actions go unreported.
        /// </summary>
        private bool _isReactionsPaused = false;
        private bool _isStarted = false;

        /// <summary>
        /// Only these property names trigger a rebuild of the global variable. Name changes arrive
        /// through NameChanged instead.
        /// </summary>
        private readonly List<string> _monitoredProps = new List<string>() {
            nameof(IModbusSlaveVar.Block),
            nameof(IModbusSlaveVar.ModbusAddress),
            nameof(IModbusSlaveVar.Type),
            nameof(IModbusSlaveVar.ArrayInfo)
        };

        public RennoToModbusSlaveVarChangeHandler(IModbusSlaveVariableRepository variableRepository, IGlobalVariableManager globalVariableManager)
        {
            _variableRepository = variableRepository ?? throw new ArgumentNullException();
            _globalVariableManager = globalVariableManager ?? throw new ArgumentNullException();
        }

        public void StartListening()
        {
            // Repeat calls do nothing, so handlers are not attached twice.
            if (_isStarted) return;
            _isStarted = true;

            listenToCurrentVarsChange();
            listenToCollectionChange();

            // Any repository PropertyChanged attaches a handler again. In the repository shown,
            // that event is raised only when sorting replaces Variables with a new view.
            _variableRepository.PropertyChanged += delegate
            {
                listenToCollectionChange();
            };
        }

        private void listenToCurrentVarsChange()
        {
            foreach (var variable in _variableRepository.Variables)
            {
                variable.PropertyChanged += varEdited;
                variable.NameChanged += varNameChanged;
            }
        }

        /// <summary>
        /// Only Add and Remove are handled. Other actions, such as the Reset raised by Clear, hit
        /// the debug check unless reactions are paused.
        /// </summary>
        private void listenToCollectionChange()
        {
            ((INotifyCollectionChanged)_variableRepository.Variables).CollectionChanged += delegate (object s, NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    varAdded(e);
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                    varRemoved(e);
                else if(_isReactionsPaused == false)
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
            };
        }

        public void PauseReactionsForLogicLab()
        {
            _isReactionsPaused = true;
        }

        public void ResumeReactionsForLogicLab()
        {
            _isReactionsPaused = false;
        }

        /// <summary>
        /// The variable is subscribed even while paused, so later edits are still tracked once
        /// reactions resume.
        /// </summary>
        private void varAdded(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems.Count != 1)
                KDebugger.ThrowExceptionIfDebugOrUnitTest();

            var slaveVar = (IModbusSlaveVar)e.NewItems[0];
            slaveVar.PropertyChanged += varEdited;
            slaveVar.NameChanged += varNameChanged;

            if (_isReactionsPaused == false)
            {
                AddGlobalVariable(slaveVar, _globalVariableManager);
                _globalVariableManager.RefreshGlobalVariables();
            }
        }

        private void varRemoved(NotifyCollectionChangedEventArgs e)
        {
            if (_isReactionsPaused) return;

            if (e.OldItems.Count != 1)
                KDebugger.ThrowExceptionIfDebugOrUnitTest();

            var slaveVar = (IModbusSlaveVar)e.OldItems[0];

            deleteGlobalVariable(slaveVar.Name);
            _globalVariableManager.RefreshGlobalVariables();
        }

        /// <summary>
        /// The global variable is rebuilt by deleting it under its current name and adding it again
        /// with the updated block, address, type or array info.
        /// </summary>
        private void varEdited(object sender, PropertyChangedEventArgs e)
        {
            if (_isReactionsPaused) return;

            if (!_monitoredProps.Contains(e.PropertyName))
                return;

            IModbusSlaveVar slaveVar = (IModbusSlaveVar)sender;

            deleteGlobalVariable(slaveVar.Name);
            AddGlobalVariable(slaveVar, _globalVariableManager);
            _globalVariableManager.RefreshGlobalVariables();
        }

        /// <summary>
        /// The old name must still exist as a global variable. Otherwise the debug check fires and
        /// nothing changes.
        /// </summary>
        private void varNameChanged(object sender, string oldName, string newName)
        {
            if (_isReactionsPaused) return;

            if (oldName == newName)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            if (_globalVariableManager.GetGlobalVariable(oldName) == null)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            deleteGlobalVariable(oldName);
            AddGlobalVariable((IModbusSlaveVar)sender, _globalVariableManager);
            _globalVariableManager.RefreshGlobalVariables();
        }

        /// <summary>
        /// Registers the slave variable under the Modbus_Slave_Variables group with no attribute
        /// and a note telling users to change only the initial value.
        /// </summary>
        public static void AddGlobalVariable(IModbusSlaveVar slaveVar, IGlobalVariableManager globalVariableManager)
        {
            globalVariableManager.AddGlobalVariable(slaveVar.Name, slaveVar.Type, slaveVar.Address, "Modbus_Slave_Variables", slaveVar.ArrayInfo, "", PlcVarAttribute.None, KsLanguage.LAN.DO_NOT_MODIFY_VAR_EXCEPT_INIT_VAL);
        }

        /// <summary>
        /// A name with no global variable is reported in debug or unit test runs and is otherwise
        /// ignored.
        /// </summary>
        private void deleteGlobalVariable(string name)
        {
            if (_globalVariableManager.GetGlobalVariable(name) == null)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            _globalVariableManager.DeleteGlobalObject(name);
        }
    }
}
