/*
 * Each test instance makes a temporary folder, opens LogicLab's automation on a project in it and
 * initialises an AlFramework over that automation. The Modbus code under test is then driven with
 * the file's own SlaveVar and Repository classes. The address tests read only the repository's
 * variables. The sync test also reads and writes LogicLab's globals through the AlFramework, which
 * is passed as both of the sync helper's first two arguments. Dispose removes the folder and all
 * it holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using KsLanguage;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// The address a new Modbus slave variable gets, as ModbusSlaveVariableRepository.Add picks it
    /// (NewModbusVarAddressGetter over ModbusUsedAddressGetter), and the plug-in save's sync of the
    /// Modbus slave variables with LogicLab's globals (ModbusSlaveSyncHelper), and the address the
    /// dialogue after a block change gives back (AddressEditingForBlockChangedVM).
    /// </summary>
    public class ModbusTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "modbus-tests-" + Guid.NewGuid().ToString("N"));
        private readonly global::LogicLab.Automation _logicLab;
        private readonly AlFramework _alFramework = new AlFramework();

        public ModbusTests()
        {
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
            Directory.CreateDirectory(_dir);
            _logicLab = new global::LogicLab.Automation(Path.Combine(_dir, "machine.ppjs"), Path.Combine(_dir, "device"));
            _alFramework.Initialize(_logicLab);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void ANewVariableStartsAfterTheLastRegisterOfAThreeByteArray()
        {
            // Three BYTEs make 24 bits, which fill two 16-bit registers, 1 and 2, so the first
            // free register after them is 3.
            var bytes = new SlaveVar { Block = ModbusBlock.B3, ModbusAddress = 1, Type = IEC_Type.BYTE, ArrayInfo = new PlcArrayInfo(new[] { 3 }) };
            var repository = new Repository(bytes);

            var address = new NewModbusVarAddressGetter(new ModbusUsedAddressGetter(repository)).GetAddressForNewVar(ModbusBlock.B3);

            Assert.Equal(3, address);
        }

        [Fact]
        public void TheSyncKeepsAnotherGlobalThatHasTheNameOfAVariableWithoutGlobal()
        {
            // A global named Speed exists before the sync, in the Globals group and with an empty
            // third argument; the slave variable below has the same name.
            _alFramework.AddGlobalVariable("Speed", IEC_Type.INT, "", "Globals", new PlcArrayInfo(), "", PlcVarAttribute.None, "");
            var speed = new SlaveVar { Name = "Speed", Block = ModbusBlock.B3, ModbusAddress = 1, Type = IEC_Type.INT };

            new ModbusSlaveSyncHelper(_alFramework, _alFramework, new Repository(speed)).Sync();

            // Single proves the sync neither added a second Speed nor removed the existing one.
            var global = Assert.Single(_logicLab.GlobalVariables);
            Assert.Equal(("Speed", "Auto", "Globals"), (global.Name, global.DataBlock, global.Group));
        }

        [Fact]
        public void TheAddressDialogueForAnOccupiedAddressGivesOnlyAFreeAddressTyped()
        {
            var used = new SlaveVar { Block = ModbusBlock.B3, ModbusAddress = 1, Type = IEC_Type.INT };
            var spaceValidator = new ModbusSpaceValidator(new ModbusBitSpaceChecker(new ModbusUsedAddressGetter(new Repository(used))));

            // The dialogue opens on register 1, which the INT above holds, so Address stays null
            // until a free address is typed.
            var dialogue = new AddressEditingForBlockChangedVM(ModbusBlock.B3, 1, 16, spaceValidator);

            Assert.Null(dialogue.Address);
            dialogue.AddressInput = "2";
            Assert.Equal(2, dialogue.Address);
        }

        /// <summary>
        /// An IModbusSlaveVar with plain settable properties; its events accept and drop handlers,
        /// and BitSize multiplies the array's element count by the type's bit size.
        /// </summary>
        private class SlaveVar : IModbusSlaveVar
        {
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public event NameChangedEventHandler NameChanged { add { } remove { } }
            public ModbusBlock Block { get; set; }
            public int ModbusAddress { get; set; }
            public string Address => ModbusSlaveVarAddressHelper.GetDataBlockAddress(Block, ModbusAddress);
            public IEC_Type Type { get; set; }
            public PlcArrayInfo ArrayInfo { get; set; } = new PlcArrayInfo();
            public int BitSize => ArrayInfo.ElementCount * Type.GetBitSize().Value;
            public string Name { get; set; }
            public string TypeInput { get; set; }
        }

        /// <summary>
        /// A fixed list of variables that GetBlockVariablesForBlock filters by block; every member
        /// that would change the list throws NotSupportedException, so a test that reaches one
        /// fails.
        /// </summary>
        private class Repository : IModbusSlaveVariableRepository
        {
            public Repository(params IModbusSlaveVar[] variables)
            {
                Variables = new ReadOnlyObservableCollection<IModbusSlaveVar>(new ObservableCollection<IModbusSlaveVar>(variables));
            }

            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public ReadOnlyObservableCollection<IModbusSlaveVar> Variables { get; }
            public IEnumerable<IModbusSlaveVar> GetBlockVariablesForBlock(ModbusBlock block) => Variables.Where(v => v.Block == block);
            public bool Add() => throw new NotSupportedException();
            public void Add(PlcVar plcVar) => throw new NotSupportedException();
            public void Delete(IModbusSlaveVar variable) => throw new NotSupportedException();
            public void Clear() => throw new NotSupportedException();
            public void SortVariables(SortDescription sortDesc) => throw new NotSupportedException();
        }
    }
}
