using System;
using System.IO;
using System.Threading;
using RennoLix.RTX64.RTAPI;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// This class is allocated in a workprocess to process the mailbox messages sent from the Subsystem.
    /// After allocation it must be stored in a static variable to prevent the class from being Disposed
    /// by the GC.
    /// </summary>
    internal class MailboxCallbackHandler
    {
        /// <summary>
        /// The timer must stay referenced, or the GC can collect it and polling stops.
        /// </summary>
        private System.Threading.Timer periodicTimer;
        private MailboxCallback Callback;
        private IApi Api;
        private Int32 ReadIndex;
        private RennoLix.RTX64.RTAPI.IO.RTSharedMemory Memory;

        /// <summary>
        /// Constructor for mailbox callback handler class
        /// </summary>
        /// <param name="api">
        /// The api provider
        /// </param>
        /// <param name="Instance">
        /// For RTX64 Presence usage, pass the same instance number that was used when creating and EngineMaster
        /// </param>
        /// <param name="callback">
        /// A method of signature void MyCallbackFunc(Int32 timeStamp, MailboxMessage message) that will be 
        /// called for every incoming message.
        /// </param>
        public MailboxCallbackHandler(IApi api, Int32 Instance, MailboxCallback callback)
        {
            // Both arguments are checked before any shared memory is opened.
            if (api == null)
            {
                throw new ArgumentNullException("api");
            }
            if (callback == null)
            {
                // The parameter name passed here is "Callback", though the parameter is named
                // callback.
                throw new ArgumentNullException("Callback");
            }
            Api = api;
            Callback = callback;
            SubsystemStatus ss = new SubsystemStatus();
            Api.GetStatus(ss, null);
            // A subsystem that is already destroyed has no mailbox memory to map.
            if (ss.RequestedState == EthercatState.ecatOffline) // Undetectable == destroyed
            {
                throw new InvalidOperationException();
            }
            // ReadIndex starts at -1, so the first increment reads slot 0.
            ReadIndex = -1;

            // Instance 0 or below maps "KsMbMemory"; Instance 3 maps "KsMbMemory_3".
            String inst = "";
            if (Instance > 0)
                inst = "_" + Instance.ToString();
            // The 10348-byte size equals the 8-byte header plus 5 messages of 2068 bytes.
            Memory = new RennoLix.RTX64.RTAPI.IO.RTSharedMemory(10348, "KsMbMemory" + inst);

            periodicTimer = new System.Threading.Timer(new System.Threading.TimerCallback(CyclicTimer_Tick));
            // The first poll happens at once, then every 100 ms.
            periodicTimer.Change(0, 100); // run every 100ms = 10Hz
        }

        /// <summary>
        /// Runs on a thread-pool thread and delivers every slot written since the last poll.
        /// Callbacks run on the timer thread while Memory is locked.
        /// </summary>
        private void CyclicTimer_Tick(object sender)
        {
            // before doing any operations on non transactional RTX64 functions the status of the Subsystem must be checked
            SubsystemStatus ss = new SubsystemStatus();
            Api.GetStatus(ss, null);
            if (ss.RequestedState == EthercatState.ecatOffline) // Undetectable == destroyed
            {
                // The timer disposes itself when the subsystem is destroyed, so polling stops for
                // good.
                periodicTimer.Dispose();
                return;
            }


            // this timer is running on 10Hz, so all messages queued in the Memory will be read
            lock (Memory)
            {
                Byte[] bytes = new Byte[4];

                // read message queue pointer
                Memory.Seek(0, SeekOrigin.Begin);
                Memory.Read(bytes, 0, 4);

                // The write pointer at byte 0 is the index of the last slot written.
                Int32 writePointer = BitConverter.ToInt32(bytes, 0);
                // Each slot is 2068 bytes: time stamp, type, two 4-byte fields, then data of up to
                // 2052 bytes (a VoE message has three fields, then up to 2048 bytes).
                Int32 msgMemSize = 2068;
                Int32 headerSize = 8;
                Int32 maxMessageAmount = 5;
                Int32 maxDataSize = msgMemSize - 16;

                // A pointer outside 0-4 stops polling for this tick. If the writer laps the ring
                // more than once between ticks, the skipped messages are lost.
                while ((writePointer != ReadIndex) && (writePointer >= 0) && (writePointer < maxMessageAmount))
                {
                    // The index is advanced before reading, so ReadIndex always names the last
                    // slot delivered.
                    ReadIndex++;
                    if (ReadIndex >= maxMessageAmount)
                    {
                        // The ring wraps after slot 4.
                        ReadIndex = 0;
                    }

                    // parse the message and call the callback function
                    // all messages start with time stamp
                    Memory.Seek(msgMemSize * ReadIndex + headerSize + 0, SeekOrigin.Begin);
                    Memory.Read(bytes, 0, 4);
                    Int32 timeStamp = BitConverter.ToInt32(bytes, 0);

                    // read type field
                    Memory.Seek(msgMemSize * ReadIndex + headerSize + 4, SeekOrigin.Begin);
                    Memory.Read(bytes, 0, 4);
                    Int32 type = BitConverter.ToInt32(bytes, 0);

                    // Type values 0 to 3 select the layout of the message; other types are skipped
                    // silently.
                    if (type == 0)  // CoE emergency message
                    {
                        // read error code
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 8, SeekOrigin.Begin);
                        Memory.Read(bytes, 0, 4);
                        // The error code is bytes 0-1 and the error register is byte 2 of this
                        // word.
                        UInt16 errorCode = BitConverter.ToUInt16(bytes, 0);

                        // read error register
                        Byte errorRegister = bytes[2];

                        // read diagnisys data (5 bytes)
                        Byte[] diagnisysData = new Byte[5];
                        // The 5 diagnostic bytes start right after the error register, at byte 11.
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 11, SeekOrigin.Begin);
                        Memory.Read(diagnisysData, 0, 5);

                        // call callback
                        Callback(timeStamp, new CoeEmergencyMessage(errorCode, errorRegister, diagnisysData));
                    }

                    if (type == 1)  // SoE notification message
                    {
                        // read id
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 8, SeekOrigin.Begin);
                        Memory.Read(bytes, 0, 4);
                        // The id is byte 0 and the command is bytes 2-3, so byte 1 is not read.
                        Byte id = bytes[0];

                        UInt16 command = BitConverter.ToUInt16(bytes, 2);

                        // read diagnisys data
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 12, SeekOrigin.Begin);
                        Memory.Read(bytes, 0, 4);
                        UInt16 detailedInfo = BitConverter.ToUInt16(bytes, 0);

                        // call callback
                        Callback(timeStamp, new SoeNotificationMessage(id, command, detailedInfo));
                    }

                    if (type == 2)  // SoE slave info message
                    {
                        // read slot
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 8, SeekOrigin.Begin);
                        Memory.Read(bytes, 0, 4);
                        Byte slot = bytes[0];
                        Byte segment = bytes[1];
                        UInt16 vendorId = BitConverter.ToUInt16(bytes, 2);

                        // read data size
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 12, SeekOrigin.Begin);
                        Memory.Read(bytes, 0, 4);
                        Int32 length = BitConverter.ToInt32(bytes, 0);
                        // A corrupt length skips only this slot. ReadIndex has already advanced,
                        // so the slot is not retried.
                        if ((length < 0) || (length > maxDataSize))
                        {
                            // continue skips to the next slot, not out of the loop.
                            continue;
                        }

                        // read data
                        Byte[] data = new Byte[length];
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 16, SeekOrigin.Begin);
                        Memory.Read(data, 0, length);

                        // call callback
                        Callback(timeStamp, new SoeSlaveInfoMessage(slot, segment, vendorId, data));
                    }

                    if (type == 3)  // VoE message
                    {
                        // read handle
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 8, SeekOrigin.Begin);
                        Memory.Read(bytes, 0, 4);
                        // The handle is the vendor id at +8; the vendor type follows at +12.
                        UInt32 handle = BitConverter.ToUInt32(bytes, 0);

                        // read vendor id
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 12, SeekOrigin.Begin);
                        Memory.Read(bytes, 0, 4);
                        UInt16 vendorId = BitConverter.ToUInt16(bytes, 0);

                        // read data size
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 16, SeekOrigin.Begin);
                        Memory.Read(bytes, 0, 4);
                        Int32 length = BitConverter.ToInt32(bytes, 0);
                        // The length is bounded by 2048 so the data read stays within this slot.
                        if ((length < 0) || (length > maxDataSize - 4))
                        {
                            continue;
                        }

                        // read data
                        Byte[] data = new Byte[length];
                        Memory.Seek(msgMemSize * ReadIndex + headerSize + 20, SeekOrigin.Begin);
                        Memory.Read(data, 0, length);

                        // call callback
                        Callback(timeStamp, new VoeMessage(handle, vendorId, data));
                    }
                }
            }
        }
    }
}
