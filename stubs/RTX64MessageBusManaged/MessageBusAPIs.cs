// Stands in for the real-time subsystem's message bus (RTX64MessageBusManaged.MessageBusAPIs).
// It really carries messages between processes: each queue is a folder under
// %RTX64_STANDIN_DIR%\messagebus (default: <temp>\rtx64-standin\messagebus), each message a file
// (type, sender process id, body) written under a temporary name and renamed into place; a
// receiver claims the oldest file of its queues by renaming it, reads it and deletes it.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace RTX64MessageBusManaged
{
    public static class MessageBusAPIs
    {
        static int _closeGeneration;

        static string QueueFolder(long queueId)
        {
            var root = Environment.GetEnvironmentVariable("RTX64_STANDIN_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "rtx64-standin");
            }
            var folder = Path.Combine(Path.Combine(root, "messagebus"), queueId.ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void RtmbSend(int queueId, RTMB_MESSAGE_TYPE messageType, byte[] message, bool copy)
        {
            Post(queueId, messageType, message ?? new byte[0]);
        }

        public static void RtmbSend(ulong context, RTMB_MESSAGE_TYPE messageType, ulong size, IntPtr message, bool fCopy)
        {
            var body = new byte[size];
            if (size > 0)
            {
                Marshal.Copy(message, body, 0, (int)size);
            }
            Post((long)context, messageType, body);
        }

        static void Post(long queueId, RTMB_MESSAGE_TYPE messageType, byte[] body)
        {
            var folder = QueueFolder(queueId);
            var name = DateTime.UtcNow.Ticks.ToString("D20") + "-" + Guid.NewGuid().ToString("N");
            var temp = Path.Combine(folder, name + ".tmp");
            using (var writer = new BinaryWriter(File.Create(temp)))
            {
                writer.Write((int)messageType);
                writer.Write(Process.GetCurrentProcess().Id);
                writer.Write(body.Length);
                writer.Write(body);
            }
            File.Move(temp, Path.Combine(folder, name + ".msg"));
        }

        /// <summary>
        /// Waits until a message arrives on one of the queues and returns it; returns
        /// RTMB_MESSAGE_NOT_DEFINED with an empty body when RtmbClose is called meanwhile.
        /// </summary>
        public static void RtmbRecieve(int[] queueIds, out RTMB_MESSAGE_TYPE messageType, out int senderId, out byte[] message)
        {
            var generation = Volatile.Read(ref _closeGeneration);
            var folders = queueIds.Select(id => QueueFolder(id)).ToArray();
            while (Volatile.Read(ref _closeGeneration) == generation)
            {
                foreach (var file in folders.SelectMany(f => Directory.GetFiles(f, "*.msg")).OrderBy(Path.GetFileName, StringComparer.Ordinal))
                {
                    var claimed = file + "." + Process.GetCurrentProcess().Id + ".taken";
                    try
                    {
                        File.Move(file, claimed);
                    }
                    catch (IOException)
                    {
                        continue; // another receiver took it
                    }
                    using (var reader = new BinaryReader(File.OpenRead(claimed)))
                    {
                        messageType = (RTMB_MESSAGE_TYPE)reader.ReadInt32();
                        senderId = reader.ReadInt32();
                        message = reader.ReadBytes(reader.ReadInt32());
                    }
                    File.Delete(claimed);
                    return;
                }
                Thread.Sleep(50);
            }
            messageType = RTMB_MESSAGE_TYPE.RTMB_MESSAGE_NOT_DEFINED;
            senderId = 0;
            message = new byte[0];
        }

        /// <summary>Releases every receive of this process that is waiting.</summary>
        public static void RtmbClose()
        {
            Interlocked.Increment(ref _closeGeneration);
        }

        public static SubsystemEventMessage ByteArrayToSubsystemEventMessage(byte[] message)
        {
            using (var reader = new BinaryReader(new MemoryStream(message)))
            {
                return new SubsystemEventMessage { SubsystemEvent = reader.ReadInt32(), ProcessID = reader.ReadInt32(), ThreadID = reader.ReadInt32() };
            }
        }

        public static PropertyChangedMessage ByteArrayToPropertyChangedMessage(byte[] message)
        {
            using (var reader = new BinaryReader(new MemoryStream(message)))
            {
                return new PropertyChangedMessage { ClassName = reader.ReadString(), PropertyName = reader.ReadString() };
            }
        }
    }
}
