using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    /// <summary>
    /// The IApi members that work on the runtime's local memory (process images, the memory
    /// stream, mailbox callbacks, FoE buffers): the server serves none of them to a remote client.
    /// </summary>
    public partial class Api
    {
        public KsError RegisterCallback()
        {
            return LockExecute("RegisterCallback", GetNodeId, () => null,
                outputArguments => (KsError)(int)outputArguments[0], ksErr => ksErr);
        }

        public KsError RegisterMailboxCallback(MailboxCallback Callback) => KsError.errFeatureUnavailable;

        public KsError GetIOBuffers(int Index) => KsError.errFeatureUnavailable;

        public KsError GetAxisBuffers(int Index) => KsError.errFeatureUnavailable;

        public KsReturn<Stream> GetMemoryPointer() => new KsReturn<Stream>(KsError.errFeatureUnavailable);

        public KsCommandStatus FoeReadFileToBuffer(int SlaveId, bool BootState, string Name, uint Password) => new KsCommandStatus(KsError.errFeatureUnavailable);

        public KsCommandStatus FoeWriteFileFromBuffer(int SlaveId, bool BootState, string Name, uint Password, byte[] Buffer) => new KsCommandStatus(KsError.errFeatureUnavailable);
    }
}
