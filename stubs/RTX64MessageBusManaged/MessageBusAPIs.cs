// Stands in for the real-time subsystem's message bus (RTX64MessageBusManaged.MessageBusAPIs).
// It really carries messages between processes: each queue is a folder under
// %RTX64_STANDIN_DIR%\messagebus (default: <temp>\rtx64-standin\messagebus), each message a file
// (type, sender process id, body) written under a temporary name and renamed into place; a
// receiver claims the oldest file of its queues by renaming it, reads it and deletes it.
// A process that receives from a queue has its own folder in it (named by its process id): a
// message posted to the queue goes to each such folder of a running process. With no receiver it
// waits in the queue's folder for the next one, except a subsystem event, which only the
// receivers listening when it happens get.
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
            var name = DateTime.UtcNow.Ticks.ToString("D20") + "-" + Guid.NewGuid().ToString("N");
            var folders = Receivers(queueId);
            if (folders.Length == 0 && messageType != RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_EVENT)
            {
                folders = new[] { QueueFolder(queueId) };
            }
            foreach (var folder in folders)
            {
                var temp = Path.Combine(folder, name + ".tmp");
                try
                {
                    using (var writer = new BinaryWriter(File.Create(temp)))
                    {
                        writer.Write((int)messageType);
                        writer.Write(Process.GetCurrentProcess().Id);
                        writer.Write(body.Length);
                        writer.Write(body);
                    }
                    File.Move(temp, Path.Combine(folder, name + ".msg"));
                }
                catch (DirectoryNotFoundException)
                {
                    // the receiver's folder went with its process meanwhile
                }
            }
        }

        /// <summary>The folders of the running processes that receive from the queue; those of ended ones are removed.</summary>
        static string[] Receivers(long queueId)
        {
            var receivers = Directory.GetDirectories(QueueFolder(queueId)).Where(d => int.TryParse(Path.GetFileName(d), out _)).ToList();
            foreach (var ended in receivers.Where(d => !Running(int.Parse(Path.GetFileName(d)))).ToList())
            {
                receivers.Remove(ended);
                try
                {
                    Directory.Delete(ended, true);
                }
                catch (IOException)
                {
                }
            }
            return receivers.ToArray();
        }

        static bool Running(int processId)
        {
            try
            {
                return !Process.GetProcessById(processId).HasExited;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Waits until a message arrives on one of the queues and returns it; returns
        /// RTMB_MESSAGE_NOT_DEFINED with an empty body when RtmbClose is called meanwhile.
        /// </summary>
        public static void RtmbRecieve(int[] queueIds, out RTMB_MESSAGE_TYPE messageType, out int senderId, out byte[] message)
        {
            var generation = Volatile.Read(ref _closeGeneration);
            var self = Process.GetCurrentProcess().Id.ToString();
            var queues = queueIds.Select(id => QueueFolder(id)).ToArray();
            var folders = queues.Concat(queues.Select(f => Directory.CreateDirectory(Path.Combine(f, self)).FullName)).ToArray();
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
