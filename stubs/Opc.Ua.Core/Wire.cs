// Stand-in for the OPC UA stack (not served here): its private wire protocol. Messages are object
// arrays, sent as a 4-byte length and a tagged binary body over TCP. Requests are
// [id, service, authentication token, body]; responses [id, status, message, body]; a server push
// (event notification) has id 0. The project's client and server are each other's only peers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Opc.Ua
{
    internal static class Wire
    {
        private const byte ArrayTag = 18;

        // Tag i encodes Types[i]; 0 is null. Enums travel as Int32, as in OPC UA.
        private static readonly Type[] Types =
        {
            null, typeof(bool), typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(string), typeof(DateTime),
            typeof(NodeId), typeof(QualifiedName), typeof(LocalizedText), typeof(object)
        };

        public static byte[] Encode(object[] message)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(0);
                Write(writer, message);
                writer.Seek(0, SeekOrigin.Begin);
                writer.Write((int)stream.Length - 4);
                return stream.ToArray();
            }
        }

        public static object[] Decode(byte[] body)
        {
            using (var reader = new BinaryReader(new MemoryStream(body)))
            {
                return (object[])Read(reader);
            }
        }

        private static void Write(BinaryWriter w, object value)
        {
            if (value == null) { w.Write((byte)0); return; }
            Type type = value.GetType();
            if (type.IsEnum) { value = Convert.ToInt32(value); type = typeof(int); }
            else if (type.IsArray && type.GetElementType().IsEnum)
            {
                var source = (Array)value;
                var ints = new int[source.Length];
                for (int i = 0; i < ints.Length; i++) ints[i] = Convert.ToInt32(source.GetValue(i));
                value = ints;
                type = typeof(int[]);
            }
            WriteType(w, type);
            WriteBody(w, value, type);
        }

        private static void WriteType(BinaryWriter w, Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                w.Write(ArrayTag);
                WriteType(w, type.GetElementType());
                return;
            }
            // Only the types in this table can be written. Unlike the OPC UA binary encoding,
            // there is no Guid, Variant, DataValue, ExtensionObject or other structure, so sending
            // one of these throws BadEncodingError instead of encoding it.
            int tag = Array.IndexOf(Types, type);
            if (tag <= 0)
            {
                throw new ServiceResultException(StatusCodes.BadEncodingError, "The stand-in cannot send a " + type.FullName);
            }
            w.Write((byte)tag);
        }

        private static Type ReadType(BinaryReader r)
        {
            byte tag = r.ReadByte();
            return tag == ArrayTag ? ReadType(r).MakeArrayType() : Types[tag];
        }

        private static void WriteBody(BinaryWriter w, object v, Type type)
        {
            if (type == typeof(object)) { Write(w, v); return; }
            if (!type.IsValueType)
            {
                w.Write(v != null);
                if (v == null) return;
            }
            if (type.IsArray)
            {
                var array = (Array)v;
                w.Write(array.Length);
                if (v is byte[] bytes) { w.Write(bytes); return; }
                Type element = type.GetElementType();
                foreach (object item in array) WriteBody(w, item, element);
                return;
            }
            switch (v)
            {
                case bool x: w.Write(x); break;
                case sbyte x: w.Write(x); break;
                case byte x: w.Write(x); break;
                case short x: w.Write(x); break;
                case ushort x: w.Write(x); break;
                case int x: w.Write(x); break;
                case uint x: w.Write(x); break;
                case long x: w.Write(x); break;
                case ulong x: w.Write(x); break;
                case float x: w.Write(x); break;
                case double x: w.Write(x); break;
                case string x: w.Write(x); break;
                case DateTime x: w.Write(x.ToBinary()); break;
                case NodeId x:
                    w.Write(x.NamespaceIndex);
                    w.Write(x.Identifier is string);
                    if (x.Identifier is string s) w.Write(s); else w.Write((uint)x.Identifier);
                    break;
                case QualifiedName x: w.Write(x.NamespaceIndex); w.Write(x.Name ?? ""); break;
                case LocalizedText x: WriteBody(w, x.Locale, typeof(string)); WriteBody(w, x.Text, typeof(string)); break;
            }
        }

        private static object Read(BinaryReader r)
        {
            Type type = ReadType(r);
            return type == null ? null : ReadBody(r, type);
        }

        private static object ReadBody(BinaryReader r, Type type)
        {
            if (type == typeof(object)) return Read(r);
            if (!type.IsValueType && !r.ReadBoolean()) return null;
            if (type.IsArray)
            {
                int length = r.ReadInt32();
                if (type == typeof(byte[])) return r.ReadBytes(length);
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, length);
                for (int i = 0; i < length; i++) array.SetValue(ReadBody(r, element), i);
                return array;
            }
            switch (Array.IndexOf(Types, type))
            {
                case 1: return r.ReadBoolean();
                case 2: return r.ReadSByte();
                case 3: return r.ReadByte();
                case 4: return r.ReadInt16();
                case 5: return r.ReadUInt16();
                case 6: return r.ReadInt32();
                case 7: return r.ReadUInt32();
                case 8: return r.ReadInt64();
                case 9: return r.ReadUInt64();
                case 10: return r.ReadSingle();
                case 11: return r.ReadDouble();
                case 12: return r.ReadString();
                case 13: return DateTime.FromBinary(r.ReadInt64());
                case 14:
                    ushort ns = r.ReadUInt16();
                    return r.ReadBoolean() ? new NodeId(r.ReadString(), ns) : new NodeId(r.ReadUInt32(), ns);
                case 15:
                    ushort qns = r.ReadUInt16();
                    return new QualifiedName(r.ReadString(), qns);
                default:
                    return new LocalizedText((string)ReadBody(r, typeof(string)), (string)ReadBody(r, typeof(string)));
            }
        }
    }

    /// <summary>One TCP connection carrying whole messages; sends from several threads are serialised.</summary>
    internal sealed class Channel : IDisposable
    {
        private const int MaxMessageSize = 256 * 1024 * 1024;
        private readonly TcpClient m_client;
        private readonly NetworkStream m_stream;
        private readonly object m_sendLock = new object();

        public Channel(TcpClient client)
        {
            m_client = client;
            m_client.NoDelay = true;
            m_stream = client.GetStream();
        }

        public void Send(params object[] message)
        {
            byte[] bytes = Wire.Encode(message);
            lock (m_sendLock) m_stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The next message, or null once the peer has closed the connection.</summary>
        public object[] Receive()
        {
            byte[] header = ReadExactly(4);
            if (header == null) return null;
            int length = BitConverter.ToInt32(header, 0);
            if (length < 0 || length > MaxMessageSize) throw new IOException("Malformed message length " + length);
            byte[] body = ReadExactly(length);
            return body == null ? null : Wire.Decode(body);
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = m_stream.Read(buffer, read, count - read);
                if (n <= 0) return null;
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            try { m_client.Close(); } catch { }
        }
    }

    /// <summary>
    /// The client end: requests wait for their response up to a timeout; pushed messages go to
    /// Notification, in order, on a thread other than the reader's so a handler may call the server.
    /// </summary>
    internal sealed class ClientChannel : IDisposable
    {
        private readonly Channel m_channel;
        private readonly Dictionary<uint, Pending> m_pending = new Dictionary<uint, Pending>();
        private readonly object m_notifyLock = new object();
        private System.Threading.Tasks.Task m_notifyTail = System.Threading.Tasks.Task.FromResult(0);
        private uint m_lastId;
        private volatile bool m_open = true;

        private sealed class Pending
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public object[] Response;
        }

        public Action<object[]> Notification;

        private ClientChannel(TcpClient client)
        {
            m_channel = new Channel(client);
            new Thread(ReadLoop) { IsBackground = true, Name = "OPC UA stand-in client" }.Start();
        }

        public bool IsOpen => m_open;

        /// <summary>Connects to the host and port of an opc.tcp URL; failure gives BadNotConnected.</summary>
        public static ClientChannel Connect(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Port <= 0)
            {
                throw new ServiceResultException(StatusCodes.BadNotConnected, "Invalid endpoint URL " + url);
            }
            var client = new TcpClient();
            try
            {
                client.Connect(uri.Host, uri.Port);
            }
            catch (SocketException e)
            {
                client.Close();
                throw new ServiceResultException(StatusCodes.BadNotConnected, "Could not connect to " + url + ": " + e.Message);
            }
            return new ClientChannel(client);
        }

        /// <summary>Sends a request and returns the response body; a bad status is thrown.</summary>
        public object[] Request(string service, NodeId authenticationToken, object[] body, int timeout)
        {
            var pending = new Pending();
            uint id;
            lock (m_pending)
            {
                if (!m_open) throw new ServiceResultException(StatusCodes.BadSecureChannelClosed, "The connection to the server is closed.");
                id = ++m_lastId;
                m_pending[id] = pending;
            }
            try
            {
                m_channel.Send(id, service, authenticationToken, body);
                if (!pending.Done.Wait(timeout > 0 ? timeout : Timeout.Infinite))
                {
                    throw new ServiceResultException(StatusCodes.BadRequestTimeout, service + " timed out after " + timeout + " ms.");
                }
            }
            catch (Exception e) when (!(e is ServiceResultException))
            {
                Close();
                throw new ServiceResultException(StatusCodes.BadSecureChannelClosed, e.Message);
            }
            finally
            {
                lock (m_pending) m_pending.Remove(id);
            }
            object[] response = pending.Response;
            if (response == null) throw new ServiceResultException(StatusCodes.BadSecureChannelClosed, "The connection to the server was closed.");
            uint status = (uint)response[1];
            if (StatusCode.IsBad(status)) throw new ServiceResultException(status, (string)response[2]);
            return (object[])response[3] ?? new object[0];
        }

        private void ReadLoop()
        {
            try
            {
                object[] message;
                while ((message = m_channel.Receive()) != null)
                {
                    uint id = (uint)message[0];
                    if (id == 0)
                    {
                        object[] body = (object[])message[3];
                        lock (m_notifyLock) m_notifyTail = m_notifyTail.ContinueWith(t => Notification?.Invoke(body));
                        continue;
                    }
                    Pending pending;
                    lock (m_pending) m_pending.TryGetValue(id, out pending);
                    if (pending != null)
                    {
                        pending.Response = message;
                        pending.Done.Set();
                    }
                }
            }
            catch (Exception)
            {
            }
            Close();
        }

        private void Close()
        {
            lock (m_pending)
            {
                m_open = false;
                foreach (Pending pending in m_pending.Values) pending.Done.Set();
            }
            m_channel.Dispose();
        }

        public void Dispose() => Close();
    }
}
