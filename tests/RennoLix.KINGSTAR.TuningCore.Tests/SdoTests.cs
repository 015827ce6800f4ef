/*
 * Checks that SdoInfoReader reads a whole object dictionary when an object's largest sub-index is
 * 255. It uses a RealProxy that answers IApi calls for a single object.
 */
using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// SdoInfoReader, which the SDO page reads a device's object dictionary through.
    /// </summary>
    public class SdoTests
    {
        [Fact]
        public async Task TheDictionaryReadEndsOnAnObjectWithSubIndex255()
        {
            // 255 is the largest value a byte holds, so the read has to stop after that sub-index
            // instead of wrapping round to 0.
            var api = (IApi)new DictionaryApi(0x2000, 255).GetTransparentProxy();

            var read = SdoInfoReader.GetDeviceDictionaryObjectListsFromSdoInfo(api, 1);

            // The read races a 30-second delay, so a read that never ends fails the test instead
            // of hanging it.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(TimeSpan.FromSeconds(30))));
            var entries = (await read).Single();
            // Sub-indices 0 to 255 give 256 entries.
            Assert.Equal(Enumerable.Range(0, 256).Select(i => (uint)i), entries.Select(e => e.SubIndex));
        }

        /// <summary>
        /// A device's SDO information service holding one object, whose sub-indices 1..maxSubIndex are UDINTs.
        /// </summary>
        private class DictionaryApi : RealProxy
        {
            private readonly ushort _index;
            private readonly byte _maxSubIndex;

            public DictionaryApi(ushort index, byte maxSubIndex) : base(typeof(IApi))
            {
                _index = index;
                _maxSubIndex = maxSubIndex;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case nameof(IApi.CoeReadSdoODList):
                        // List type 0 gets a five-element array starting with 1, and any other
                        // list type gets the single index.
                        result = Done((int)call.Args[1] == 0 ? new ushort[] { 1, 0, 0, 0, 0 } : new[] { _index });
                        break;
                    case nameof(IApi.CoeReadSdoObjectDescription):
                        result = Done(new SdoObjectDescription { Index = _index, DataType = 0x0007, MaxSubIndex = _maxSubIndex, ObjectCode = 8, Name = "Table" });
                        break;
                    case nameof(IApi.CoeReadSdoEntryDescription):
                        // The sub-index arrives boxed as an int and is narrowed to a byte.
                        var subIndex = (byte)(int)call.Args[2];
                        result = Done(new SdoEntryDescription
                        {
                            Index = _index, SubIndex = subIndex, DataType = (ushort)(subIndex == 0 ? 0x0005 : 0x0007),
                            BitLength = (ushort)(subIndex == 0 ? 8 : 32), ObjectAccess = 0x07
                        });
                        break;
                    case nameof(IApi.WaitForCommand):
                        // WaitForCommand hands back its third argument, so awaiting a command
                        // yields the status that Done built.
                        result = call.Args[2];
                        break;
                    default:
                        // Any other IApi member throws, which shows up at once if the reader calls
                        // something unexpected.
                        throw new NotSupportedException(call.MethodName);
                }
                // The reply has no out arguments; only the return value is passed back.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }

            /// <summary>
            /// Builds a finished status with KsError.errNoError and the given value.
            /// </summary>
            private static KsCommandStatus<T> Done<T>(T value) =>
                new KsCommandStatus<T>(0, 0, 0, true, false, false, false, false, false, false, KsError.errNoError, value);
        }
    }
}
