/*
 * Wraps one I/O module behind a notifying model, forwarding every property change from the module
 * and adding a derived IsOperating flag. Inject attaches the module and moves the change
 * subscription onto it. All reads, forced inputs and writes are passed to the module as the tasks
 * it returns. Bool values are addressed by bit offset and every other type by byte offset.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning {
    public class IoModel : ModuleModel, IIoModel{
        IIoModule _io;
        /// <summary>
        /// Uses the same Inject path as later swaps, so the module must be non-null and must
        /// implement INotifyPropertyChanged.
        /// </summary>
        public IoModel(IIoModule io) {
            Inject(io);
        }

        /// <summary>
        /// Every name is re-raised first. A SlaveState change then also raises IsOperating, because
        /// that flag is computed from it.
        /// </summary>
        void _io_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaisePropertyChanged(e.PropertyName);
            switch(e.PropertyName) {
                case nameof(IIoModule.SlaveState):
                RaisePropertyChanged(nameof(IsOperating));
                break;
            }
        }
        /// <summary>
        /// The base module receives the module first. The handler is then moved from the old module
        /// to the new one, so only one module drives this model, and re-injecting the same module
        /// leaves exactly one handler.
        /// </summary>
        public void Inject(IIoModule io) {
            base.Inject(io);
            if(_io != null) {
                ((INotifyPropertyChanged)_io).PropertyChanged -= _io_PropertyChanged;
            }
            _io = io;
            ((INotifyPropertyChanged)_io).PropertyChanged += _io_PropertyChanged;
        }

        /// <summary>
        /// True only in the Operational state; every other slave state reads false.
        /// </summary>
        public bool IsOperating => _io.SlaveState == EcatState.Operational;

        /// <summary>
        /// Offsets passed to the methods below are not checked against these lengths here.
        /// </summary>
        public uint InputLength => _io.InputLength;
        public uint OutputLength => _io.OutputLength;
        /// <summary>
        /// Overloads are chosen at compile time by the static type of value, which fixes the width
        /// forced. ForceInputAsync(4, 1) binds to the int overload, ForceInputAsync(4, (short)1) to
        /// short, 1u to uint and 1.0 to double. Only the bool overload takes a bit offset, so
        /// ForceInputAsync(12, true) addresses bit 12 rather than byte 12.
        /// </summary>
        public Task ForceInputAsync(int byteOffset, short value) {
            return _io.ForceInputAsync(byteOffset, value);
        }
        public Task ForceInputAsync(int bitOffset, bool value) {
            return _io.ForceInputAsync(bitOffset, value);
        }
        public Task ForceInputAsync(int byteOffset, ushort value) {
            return _io.ForceInputAsync(byteOffset, value);
        }
        public Task ForceInputAsync(int byteOffset, uint value) {
            return _io.ForceInputAsync(byteOffset, value);
        }
        public Task ForceInputAsync(int byteOffset, long value) {
            return _io.ForceInputAsync(byteOffset, value);
        }
        public Task ForceInputAsync(int byteOffset, ulong value) {
            return _io.ForceInputAsync(byteOffset, value);
        }
        public Task ForceInputAsync(int byteOffset, int value) {
            return _io.ForceInputAsync(byteOffset, value);
        }
        public Task ForceInputAsync(int byteOffset, float value) {
            return _io.ForceInputAsync(byteOffset, value);
        }
        public Task ForceInputAsync(int byteOffset, double value) {
            return _io.ForceInputAsync(byteOffset, value);
        }
        /// <summary>
        /// Readers mirror the force overloads: the method name picks the width, ReadInputBoolAsync
        /// takes a bit offset and the rest take byte offsets.
        /// </summary>
        public Task<bool> ReadInputBoolAsync(int bitOffset) {
            return _io.ReadInputBoolAsync(bitOffset);
        }
        public Task<double> ReadInputDoubleAsync(int byteOffset) {
            return _io.ReadInputDoubleAsync(byteOffset);
        }
        public Task<short> ReadInputInt16Async(int byteOffset) {
            return _io.ReadInputInt16Async(byteOffset);
        }
        public Task<int> ReadInputInt32Async(int byteOffset) {
            return _io.ReadInputInt32Async(byteOffset);
        }
        public Task<long> ReadInputInt64Async(int byteOffset) {
            return _io.ReadInputInt64Async(byteOffset);
        }
        public Task<float> ReadInputSingleAsync(int byteOffset) {
            return _io.ReadInputSingleAsync(byteOffset);
        }
        public Task<ushort> ReadInputUInt16Async(int byteOffset) {
            return _io.ReadInputUInt16Async(byteOffset);
        }
        public Task<uint> ReadInputUInt32Async(int byteOffset) {
            return _io.ReadInputUInt32Async(byteOffset);
        }
        public Task<ulong> ReadInputUInt64Async(int byteOffset) {
            return _io.ReadInputUInt64Async(byteOffset);
        }
        /// <summary>
        /// Output readers follow the same width and offset rules as the input readers.
        /// </summary>
        public Task<bool> ReadOutputBoolAsync(int bitOffset) {
            return _io.ReadOutputBoolAsync(bitOffset);
        }
        public Task<double> ReadOutputDoubleAsync(int byteOffset) {
            return _io.ReadOutputDoubleAsync(byteOffset);
        }
        public Task<short> ReadOutputInt16Async(int byteOffset) {
            return _io.ReadOutputInt16Async(byteOffset);
        }
        public Task<int> ReadOutputInt32Async(int byteOffset) {
            return _io.ReadOutputInt32Async(byteOffset);
        }
        public Task<long> ReadOutputInt64Async(int byteOffset) {
            return _io.ReadOutputInt64Async(byteOffset);
        }
        public Task<float> ReadOutputSingleAsync(int byteOffset) {
            return _io.ReadOutputSingleAsync(byteOffset);
        }
        public Task<ushort> ReadOutputUInt16Async(int byteOffset) {
            return _io.ReadOutputUInt16Async(byteOffset);
        }
        public Task<uint> ReadOutputUInt32Async(int byteOffset) {
            return _io.ReadOutputUInt32Async(byteOffset);
        }
        public Task<ulong> ReadOutputUInt64Async(int byteOffset) {
            return _io.ReadOutputUInt64Async(byteOffset);
        }
        /// <summary>
        /// Synchronous, unlike every other member that reaches the module.
        /// </summary>
        public void UpdateConfiguration() {
            _io.UpdateConfiguration();
        }
        /// <summary>
        /// Write overloads bind by the static type of value, just like ForceInputAsync. A float
        /// variable selects the float overload rather than double, and a plain integer literal
        /// selects int.
        /// </summary>
        public Task WriteOutputAsync(int byteOffset, double value) {
            return _io.WriteOutputAsync(byteOffset, value);
        }
        public Task WriteOutputAsync(int bitOffset, bool value) {
            return _io.WriteOutputAsync(bitOffset, value);
        }
        public Task WriteOutputAsync(int byteOffset, uint value) {
            return _io.WriteOutputAsync(byteOffset, value);
        }
        public Task WriteOutputAsync(int byteOffset, float value) {
            return _io.WriteOutputAsync(byteOffset, value);
        }
        public Task WriteOutputAsync(int byteOffset, ulong value) {
            return _io.WriteOutputAsync(byteOffset, value);
        }
        public Task WriteOutputAsync(int byteOffset, long value) {
            return _io.WriteOutputAsync(byteOffset, value);
        }
        public Task WriteOutputAsync(int byteOffset, int value) {
            return _io.WriteOutputAsync(byteOffset, value);
        }
        public Task WriteOutputAsync(int byteOffset, short value) {
            return _io.WriteOutputAsync(byteOffset, value);
        }
        public Task WriteOutputAsync(int byteOffset, ushort value) {
            return _io.WriteOutputAsync(byteOffset, value);
        }
    }
}
