using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// The address a new Modbus slave variable gets, as ModbusSlaveVariableRepository.Add picks it
    /// (NewModbusVarAddressGetter over ModbusUsedAddressGetter).
    /// </summary>
    public class ModbusTests
    {
        [Fact]
        public void ANewVariableStartsAfterTheLastRegisterOfAThreeByteArray()
        {
            var bytes = new SlaveVar { Block = ModbusBlock.B3, ModbusAddress = 1, Type = IEC_Type.BYTE, ArrayInfo = new PlcArrayInfo(new[] { 3 }) };
            var repository = new Repository(bytes);

            var address = new NewModbusVarAddressGetter(new ModbusUsedAddressGetter(repository)).GetAddressForNewVar(ModbusBlock.B3);

            Assert.Equal(3, address);
        }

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
