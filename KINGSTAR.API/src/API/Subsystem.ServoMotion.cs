/*
 * Sends servo motion commands and queries to a peer through a shared memory region, one request
 * and one reply per call. Each method first takes the in-process MemoryLock and then hAPIMutex,
 * and checks the link. It then zeroes the APISMemSize-byte block at APIOffset and writes a 4-byte
 * command code at offset 0 and its arguments from offset 8. It signals hAPICmdEvt and waits for
 * hAPIAckEvt, then reads the result values and the 4-byte return code stored at offset 4. Every
 * method on this class shares that one block and the two events, so the lock and mutex keep
 * exchanges from interleaving.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

using RennoLix.RTX64.RTAPI;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
    public partial class ServoAmplifier : IServoAmplifier
    {
        /// <summary>
        /// Asks the peer to work out a relative move of Distance for axis Index, without starting
        /// it, and returns the computed acceleration time, deceleration time and total duration
        /// through the ref arguments. Request layout is code 81 at offset 0, Index at 8 (4 bytes)
        /// and Distance at 12 (8 bytes, ending at 20). The reply puts three doubles at 20, 28 and
        /// 36, ending at 44, and the status at 4. On LinkBusy, WrongEnv or ack timeout the ref
        /// arguments keep the caller's values.
        /// </summary>
        public ReturnCode SimulateRelative(Int32 Index,
                                          double Distance,
                                          ref double AccTime,
                                          ref double DecTime,
                                          ref double Duration)
        {
            // MemoryLock serializes threads of this process before the mutex wait, so only one
            // thread at a time can be waiting on hAPIMutex or touching the stream position.
            lock (Subsystem.MemoryLock)
            {
            // If the mutex is not obtained within 1000 ms the method returns LinkBusy without
            // calling ReleaseMutex, because the mutex is not held on this path.
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                // There is no finally block, so every early return inside the try must release the
                // mutex itself, as this one does before returning WrongEnv.
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                // The command code is encoded as a 4-byte Int32. PCmdType is a fresh all-zero
                // array as long as the whole command region.
                byte[] nCmdType  = BitConverter.GetBytes(81);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                // Clearing the whole region first means no field from an earlier, larger request
                // (such as a Move index list) is left behind for the peer to read as part of this
                // one.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                // The code is written only after the clear, because the clear would otherwise
                // overwrite it at offset 0.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                // Offset 4 is left at zero here and is read back later as the return code, so
                // arguments start at offset 8.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);

                // A double converts to 8 bytes, so nCmdType becomes an 8-byte buffer. The later
                // 8-byte reads into it depend on this size.
                nCmdType = BitConverter.GetBytes(Distance);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                // The stream is returned to the start of the region before signalling, and again
                // before each return, so its position is the same after every exchange.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                // The ack event is reset before the command event is set, so an ack left signalled
                // by an earlier exchange cannot end the wait below before the peer has answered
                // this request.
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                // The peer gets up to 10000 ms to answer. A timeout is reported as Failed, and the
                // region may still hold this request.
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                // Results are read only after the ack, from the bytes that follow the 8-byte
                // Distance argument: offset 20 for AccTime, 28 for DecTime and 36 for Duration.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 20, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 8);

                AccTime = BitConverter.ToDouble(nCmdType, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 28, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 8);

                DecTime = BitConverter.ToDouble(nCmdType, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 36, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 8);

                Duration = BitConverter.ToDouble(nCmdType, 0);

                // Only the first 4 bytes of the 8-byte buffer are filled here. ToInt32 at index 0
                // reads exactly those bytes, so the leftover Duration bytes do not matter.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIMutex.ReleaseMutex();
                // The Int32 at offset 4 is cast straight to ReturnCode. A value with no matching
                // enum member is passed on unchanged.
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                // Any exception inside the try, from the stream or a conversion, releases the
                // mutex and is reported as Failed. Ref arguments already assigned before the
                // exception keep their new values.
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }
        /// <summary>
        /// Same exchange as SimulateRelative but with command code 82 and an absolute Target in
        /// place of a distance. The request and reply layout is identical: Index at 8, Target at
        /// 12, then AccTime, DecTime and Duration at 20, 28 and 36, and the status at 4.
        /// </summary>
        public ReturnCode SimulateAbsolute(Int32 Index,
                                          double Target,
                                          ref double AccTime,
                                          ref double DecTime,
                                          ref double Duration)
        {
            // Lock first and then the mutex with a 1000 ms limit. Reversing the order would let
            // threads of this process queue on the mutex while holding nothing.
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                // Code 82 goes in the same 4-byte slot at offset 0 that every method here uses.
                byte[] nCmdType  = BitConverter.GetBytes(82);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);

                // Target is 8 bytes, so the same buffer is large enough for the three 8-byte
                // result reads that follow.
                nCmdType = BitConverter.GetBytes(Target);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                // Reset before Set, for the same reason as in SimulateRelative: a stale ack must
                // not satisfy this wait.
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                // The output doubles are read in the order AccTime, DecTime, Duration, each copied
                // from the shared buffer before it is overwritten by the next read.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 20, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 8);

                AccTime = BitConverter.ToDouble(nCmdType, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 28, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 8);

                DecTime = BitConverter.ToDouble(nCmdType, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 36, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 8);

                Duration = BitConverter.ToDouble(nCmdType, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                // The mutex is released only after every result has been copied out of shared
                // memory, so another caller cannot clear the region mid-read.
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }
        /// <summary>
        /// Sends command code 83 with a list of axis indexes and returns only the peer's status.
        /// The count is written as an Int32 at offset 8 and the indexes follow as consecutive Int32
        /// values from offset 12. A null list throws inside the try and comes back as Failed with
        /// the mutex released. An empty list sends a count of 0 and no entries.
        /// </summary>
        public ReturnCode Move(IList<Int32> Indexes)
        {
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                // After this code is written, nCmdType is replaced by each Int32 conversion, so it
                // is 4 bytes long when the status is read into it.
                byte[] nCmdType  = BitConverter.GetBytes(83);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);
                // Indexes.Count is written ahead of the entries so the peer knows how many 4-byte
                // values follow.
                nCmdType = BitConverter.GetBytes(Indexes.Count);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                // Entry i sits at APIOffset + 12 + 4*i. For example, three indexes go to offsets
                // 12, 16 and 20, and the list ends at offset 24. This relies on the region having
                // been zeroed beyond the last entry.
                for (int i = 0; i < Indexes.Count; i++)
                {
                    Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12 + i * 4, SeekOrigin.Begin);
                    nCmdType = BitConverter.GetBytes(Indexes[i]);
                    Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);
                }
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                // The signal is raised only after every index is written, so the peer sees the
                // whole list when it wakes.
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }

                // No result data follows the list. The 4-byte status at offset 4 is the only reply
                // read back.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }
        /// <summary>
        /// Sends command code 84 with a single axis Index at offset 8 and returns the peer's
        /// status. No other reply field is read.
        /// </summary>
        public ReturnCode Stop(Int32 Index)
        {
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                // Stop follows the same lock, mutex, link check and clear sequence as the methods
                // above. Only this code and the single Index argument differ.
                byte[] nCmdType  = BitConverter.GetBytes(84);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                // The parameters are complete once Index is written, so the stream is rewound and
                // the handshake starts at once.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                // nCmdType now holds the 4 bytes of Index, which is exactly the size of the status
                // field read back here.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }
        /// <summary>
        /// Sends command code 85 with one axis Index and returns the peer's status. The request is
        /// shaped the same as Stop's and differs only in the code at offset 0.
        /// </summary>
        public ReturnCode QuickStop(Int32 Index)
        {
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                // Code 85 distinguishes this request from Stop's 84. Everything else written to
                // the region is the same.
                byte[] nCmdType  = BitConverter.GetBytes(85);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                // A missing ack within 10000 ms gives Failed, the same as for every other command
                // in this class.
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }
        /// <summary>
        /// Sends command code 86 with axis Index and reads back one double at offset 12 into
        /// Position, plus the status at offset 4. The reply double sits right after the 4-byte
        /// Index (8 to 11) and covers offsets 12 to 19. Position keeps the caller's value on
        /// LinkBusy, WrongEnv or ack timeout.
        /// </summary>
        public ReturnCode GetPosition(Int32 Index,
                                      ref double Position)
        {
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                byte[] nCmdType  = BitConverter.GetBytes(86);
                // dPos is an 8-byte buffer made from the double 0. It is needed because nCmdType
                // becomes only 4 bytes long once Index is converted into it.
                byte[] dPos      = BitConverter.GetBytes((double)0);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                // The reply value is read only after the ack, since before that offset 12 holds
                // the zero written by the clear.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(dPos, 0, 8);

                Position = BitConverter.ToDouble(dPos, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }

        /// <summary>
        /// Same exchange as GetPosition with command code 87. One double comes back at offset 12
        /// into Position and the status at offset 4, and the request carries only Index at offset
        /// 8.
        /// </summary>
        public ReturnCode GetInternalPosition(Int32 Index,
                                              ref double Position)
        {
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                byte[] nCmdType  = BitConverter.GetBytes(87);
                // A separate 8-byte buffer is used for the reply double, for the same size reason
                // as in GetPosition.
                byte[] dPos      = BitConverter.GetBytes((double)0);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                // The value is copied into Position before the status is read. A call that returns
                // a failing status from the peer still overwrites Position with whatever was at
                // offset 12.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(dPos, 0, 8);

                Position = BitConverter.ToDouble(dPos, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }

        /// <summary>
        /// Same exchange as GetPosition with command code 88. One double is read from offset 12
        /// into Position and the Int32 status from offset 4.
        /// </summary>
        public ReturnCode GetSetPosition(Int32 Index,
                                         ref double Position)
        {
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                // Code 88 is the only part of the request that differs from the other position
                // queries.
                byte[] nCmdType  = BitConverter.GetBytes(88);
                byte[] dPos      = BitConverter.GetBytes((double)0);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(dPos, 0, 8);

                // Position is assigned from the 8 bytes read at offset 12. BitConverter reads them
                // in the host's byte order, the same order used for every write in this class.
                Position = BitConverter.ToDouble(dPos, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }

        /// <summary>
        /// Sends command code 89 with axis Index and returns one double from offset 12 through
        /// Velocity, plus the status from offset 4. The layout matches the position queries, so
        /// Velocity keeps the caller's value on LinkBusy, WrongEnv or ack timeout.
        /// </summary>
        public ReturnCode GetVelocity(Int32 Index,
                                     ref double Velocity)
        {
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                byte[] nCmdType  = BitConverter.GetBytes(89);
                // dSpd is the 8-byte reply buffer. nCmdType is too short for a double once it
                // holds the 4-byte Index.
                byte[] dSpd      = BitConverter.GetBytes((double)0);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                // Read after the ack, the bytes at 12 to 19 hold the peer's reply in place of the
                // zeros written during the clear.
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(dSpd, 0, 8);

                Velocity = BitConverter.ToDouble(dSpd, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }

        /// <summary>
        /// Same exchange as GetVelocity with command code 90. It writes Index at offset 8 and reads
        /// one double from offset 12 into Velocity and the Int32 status from offset 4.
        /// </summary>
        public ReturnCode GetTargetVelocity(Int32 Index,
                                                    ref double Velocity)
        {
            lock (Subsystem.MemoryLock)
            {
            if (false == Subsystem.hAPIMutex.WaitOne(1000))
            {
                return ReturnCode.LinkBusy;
            }
            try
            {
                if (!Subsystem.CheckLinkStatus())
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.WrongEnv;
                }
                // Code 90 is the last of the codes 81 to 90 used by this class, one per method.
                byte[] nCmdType  = BitConverter.GetBytes(90);
                byte[] dSpd      = BitConverter.GetBytes((double)0);
                byte[] PCmdType  = new byte[Subsystem.APISMemSize];

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(PCmdType, 0, Subsystem.APISMemSize);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 8, SeekOrigin.Begin);

                nCmdType = BitConverter.GetBytes(Index);

                Subsystem.KSMSharedMem.Write(nCmdType, 0, nCmdType.Length);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                Subsystem.hAPIAckEvt.Reset();
                Subsystem.hAPICmdEvt.Set();
                if (false == Subsystem.hAPIAckEvt.WaitOne(10000))
                {
                    Subsystem.hAPIMutex.ReleaseMutex();
                    return ReturnCode.Failed;
                }
                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 12, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(dSpd, 0, 8);

                // Velocity is set before the status is read. A non-success status from the peer
                // therefore still changes the caller's variable.
                Velocity = BitConverter.ToDouble(dSpd, 0);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 4, SeekOrigin.Begin);
                Subsystem.KSMSharedMem.Read(nCmdType, 0, 4);

                Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                // The mutex is released after both reply fields are copied out, the last step
                // before returning the peer's status.
                Subsystem.hAPIMutex.ReleaseMutex();
                return (ReturnCode)BitConverter.ToInt32(nCmdType, 0);
            }
            catch
            {
                Subsystem.hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }
            }
        }
    }

    }
}
