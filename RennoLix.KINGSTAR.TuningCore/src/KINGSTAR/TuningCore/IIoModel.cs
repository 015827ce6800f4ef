/*
 * IO module model that joins the module and IO contracts and adds raw access to the input and
 * output images at a byte offset.
 */
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IIoModel : IModuleModel, IIoModule
    {
        byte[] ReadInput3Bytes(int byteOffset);
        byte[] ReadOutput3Bytes(int byteOffset);
        /// <summary>
        /// The three bytes are passed as separate arguments, so every write covers exactly three
        /// bytes.
        /// </summary>
        void WriteOutput3Bytes(int byteOffset, byte byte0, byte byte1, byte byte2);
    }
}
