/*
 * Adapts one I/O module for the tuning layer. Inject stores the module and forwards its
 * PropertyChanged events under the same property names. Type and the lengths read through to the
 * module. The 3-byte helpers read or write three consecutive bytes at an offset.
 */
using ks = RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class IoModel : ModuleModel, IIoModel
    {
        private ks.IIoModule _io;

        public IoModel(ks.IIoModule io)
        {
            Inject(io);
        }

        /// <summary>
        /// This hides the base Inject rather than overriding it. It calls the base first, then
        /// detaches the handler from the previous module so a replaced module no longer raises
        /// events here. A null io throws at the subscription line.
        /// </summary>
        public new void Inject(ks.IIoModule io)
        {
            base.Inject(io);
            if (_io != null)
                _io.PropertyChanged -= _io_PropertyChanged;
            _io = io;
            _io.PropertyChanged += _io_PropertyChanged;
        }

        private void _io_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The module's property name is re-raised unchanged, so bindings use the module's own
            // names.
            RaisePropertyChanged(e.PropertyName);
        }



        public override RennoLix.KINGSTAR.Base.ModuleType Type
        {
            get { return _io.Type; }
        }

        public uint InputLength 
        {
            get { return _io.InputLength; }
        }

        public uint OutputLength 
        {
            get { return _io.OutputLength; }
        }



        /// <summary>
        /// Reads bytes at offset, offset+1 and offset+2; offset 4 returns bytes 4, 5 and 6. No
        /// check against InputLength is made here.
        /// </summary>
        public byte[] ReadInput3Bytes(int byteOffset)
        {
            return new byte[]
            {
                _io.ReadInputByte(byteOffset), 
                _io.ReadInputByte(byteOffset + 1), 
                _io.ReadInputByte(byteOffset + 2),                 
            };
        }

        public byte[] ReadOutput3Bytes(int byteOffset)
        {
            return new byte[]
            {
                _io.ReadOutputByte(byteOffset), 
                _io.ReadOutputByte(byteOffset + 1), 
                _io.ReadOutputByte(byteOffset + 2),                 
            };
        }

        /// <summary>
        /// Three separate writes in byte order, not one combined operation.
        /// </summary>
        public void WriteOutput3Bytes(int byteOffset, byte byte0, byte byte1, byte byte2)
        {
            _io.WriteOutput(byteOffset, byte0);
            _io.WriteOutput(byteOffset + 1, byte1);
            _io.WriteOutput(byteOffset + 2, byte2);
        }
    }
}
