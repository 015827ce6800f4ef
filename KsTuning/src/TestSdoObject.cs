using System.Threading.Tasks;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    public class TestBufferSdoObject : IBufferSdoObject
    {
        /// <summary>
        /// Each read of Value allocates a new zero-filled 10-byte array, so callers never share a
        /// buffer.
        /// </summary>
        public byte[] Value => new byte[10];

        public Task<byte[]> ReadAsync() => Task.Run(() => new byte[10]);

        /// <summary>
        /// The written bytes are discarded, and later reads still return zeros.
        /// </summary>
        public Task WriteAsync(byte[] value) => Task.Run(() => { return; });
    }
    public class TestByteSdoObject : IByteSdoObject
    {
        /// <summary>
        /// Static, so a WriteAsync on any TestByteSdoObject changes Value for all of them. The same
        /// holds for every class below.
        /// </summary>
        private static byte _value = 8;
        public byte Value => _value;

        public Task<byte> ReadAsync() => Task.Run(() => _value);

        public Task WriteAsync(byte value) => Task.Run(() => { _value = value; return; });
    }
    public class TestSByteSdoObject : ISByteSdoObject
    {
        private static sbyte _value = -8;
        public sbyte Value => _value;

        public Task<sbyte> ReadAsync() => Task.Run(() => _value);

        public Task WriteAsync(sbyte value) => Task.Run(() => { _value = value; return; });
    }

    public class TestUInt16SdoObject : IUInt16SdoObject
    {
        private static ushort _value = 16;
        public ushort Value => _value;

        public Task<ushort> ReadAsync() => Task.Run(() => _value);

        public Task WriteAsync(ushort value) => Task.Run(() => { _value = value; return; });
    }
    public class TestInt16SdoObject : IInt16SdoObject
    {
        private static short _value = -16;
        public short Value => _value;

        public Task<short> ReadAsync() => Task.Run(() => _value);

        public Task WriteAsync(short value) => Task.Run(() => { _value = value; return; });
    }

    public class TestUInt32SdoObject : IUInt32SdoObject
    {
        private static uint _value = 32;
        public uint Value => _value;

        public Task<uint> ReadAsync() => Task.Run(() => _value);

        public Task WriteAsync(uint value) => Task.Run(() => { _value = value; return; });
    }
    public class TestInt32SdoObject : IInt32SdoObject
    {
        private static int _value = -32;
        public int Value => _value;

        public Task<int> ReadAsync() => Task.Run(() => _value);

        public Task WriteAsync(int value) => Task.Run(() => { _value = value; return; });
    }

    public class TestSingleSdoObject : ISingleSdoObject
    {
        private static float _value = 7.7f;
        public float Value => _value;

        public Task<float> ReadAsync() => Task.Run(() => _value);

        public Task WriteAsync(float value) => Task.Run(() => { _value = value; return; });
    }

    public class TestStringSdoObject : IStringSdoObject
    {
        /// <summary>
        /// Starts as "hello sdo". WriteAsync stores whatever reference it is given, including null.
        /// </summary>
        private static string _value = "hello sdo";
        public string Value => _value;

        public Task<string> ReadAsync() => Task.Run(() => _value);

        public Task WriteAsync(string value) => Task.Run(() => { _value = value; return; });
    }

}
