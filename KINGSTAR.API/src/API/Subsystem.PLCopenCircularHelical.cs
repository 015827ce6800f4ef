/*
 * Sends circular and helical motion commands through a shared memory block and hands the reply's
 * status flags back through ref parameters. Each of the three methods uses the same handshake:
 * take MemoryLock, check the link, wait up to one second on hAPIMutex, zero the APISMemSize bytes
 * at APIOffset, write a command code and the fields at fixed offsets, then reset hAPIAckEvt, set
 * hAPICmdEvt and wait up to ten seconds for the acknowledgement. After the acknowledgement the
 * reply is read from the same block: QueueIndex from offset 12, then six 4-byte status words. The
 * two circular methods share one layout. The helical method inserts Depth and Pitch, which moves
 * every later field 16 bytes further on. hAPIMutex is released on every exit that follows a
 * successful wait on it.
 */
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        /// <summary>
        /// Sub-class for all external programs actions regarding PLCopen
        /// (Data is only acessible by the inherent interface)
        /// </summary>
        public partial class PLCopen : IPLCopen
        {
            #region [MoveCircularRelative]

            /// <summary>
            /// Does the performing of MoveCircularRelative.
            /// </summary>
            public void MoveCircularRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode,
            int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity,
            double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode,
            MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy,
            ref bool Active, ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID)
            {
                // Done is cleared first so that every early return reports the command as not
                // done. Error and ErrorID are not cleared here, but every exit path below assigns
                // both of them.
                Done = false;

                // MemoryLock lets only one caller in this process at a time seek and write the
                // shared stream. The stream position is shared state, so Seek/Write pairs from two
                // threads running at once would mix fields from different commands.
                lock (MemoryLock)
                {
                    // A failed link check returns mcWrongEnvironment before the mutex or the
                    // shared memory is touched.
                    if (!CheckLinkStatus())
                    {
                        Error = true; ErrorID = (UInt16)MC_Error.mcWrongEnvironment;
                        return;
                    }

                    // The wait on hAPIMutex is limited to 1000 ms. On timeout the mutex was never
                    // acquired, so this path reports mcLinkBusy and returns without releasing it.
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true; ErrorID = (UInt16)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        // CmdWr holds the 4-byte command code that identifies the layout to the
                        // reader. RAData and DAData are scratch buffers for int (4-byte) and
                        // double (8-byte) fields.
                        byte[] CmdWr = BitConverter.GetBytes((int)KSFunctions.eMC_MoveCircularRelative);
                        byte[] RAData = new byte[4];
                        byte[] DAData = new byte[8];
                        // The whole command block is zeroed before any field is written. Any slot
                        // this call leaves unwritten, such as unused point slots or an omitted
                        // transition parameter, therefore reads as zero and not as a leftover from
                        // the previous command.
                        byte[] MemSerialize = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(MemSerialize, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Header layout relative to APIOffset: command code at 0, Index at 8,
                        // QueueIndex at 12, ContinuousUpdate at 16 (written as 1 or 0), CircMode
                        // at 20 and Length at 24. Bytes 4 to 7 keep the zeros from the clearing
                        // step.
                        KSMSharedMem.Write(CmdWr, 0, CmdWr.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)CircMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        // Each point loop stops at the smaller of Length and the array's length. A
                        // short array writes fewer points than the Length field claims, and a
                        // Length of zero or less writes none. A null AuxPoint or EndPoint throws
                        // here, and the catch block then reports mcLinkBusy.
                        for (int i = 0; i < Length && i < AuxPoint.Length; i++)
                        {
                            // The offset (7 + 2i) * 4 works out to 28 + 8i, so the doubles sit
                            // back to back: i = 0 at 28, i = 1 at 36, i = 2 at 44. The span from
                            // 28 up to the end-point area at 540 is 512 bytes, which holds 64
                            // doubles.
                            KSMSharedMem.Seek(APIOffset + ((7 + (i * 2)) * (8 / 2)), SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(AuxPoint[i]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        for (int i = 0; i < Length && i < EndPoint.Length; i++)
                        {
                            // End points use the same packing, (135 + 2i) * 4 = 540 + 8i, so i = 0
                            // lands at 540 and i = 2 at 556. Sixty-four slots end at 1052, where
                            // PathChoice starts.
                            KSMSharedMem.Seek(APIOffset + ((135 + (i * 2)) * (8 / 2)), SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(EndPoint[i]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        // The fixed fields follow the point areas. PathChoice is an int at 1052.
                        // Velocity, Acceleration, Deceleration and Jerk are doubles at 1056, 1064,
                        // 1072 and 1080. CoordSystem, BufferMode and TransitionMode are ints at
                        // 1088, 1092 and 1096.
                        KSMSharedMem.Seek(APIOffset + 1052, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)PathChoice);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1056, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1064, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1072, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1080, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1088, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)CoordSystem);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1092, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)BufferMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1096, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)TransitionMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        // Only the first transition parameter is sent, as a double occupying bytes
                        // 1100 to 1107. If the array is null or empty, that slot keeps the zero
                        // written by the clearing step.
                        if (TransitionParameter != null && TransitionParameter.Length > 0)
                        {
                            KSMSharedMem.Seek(APIOffset + 1100, SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(TransitionParameter[0]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        // The stream position goes back to the block start before signalling. The
                        // acknowledgement event is reset before the command event is set, so an
                        // acknowledgement left over from an earlier command cannot satisfy the
                        // wait that follows.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // The acknowledgement has ten seconds to arrive. On timeout no reply field
                        // is read, mcTimeout is reported, and the mutex is released before
                        // returning.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (UInt16)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        // RAData was last assigned a 4-byte array by GetBytes, so each 4-byte read
                        // fits it. QueueIndex comes back from the offset where the caller's value
                        // was written, so the caller gets its own input back unless the reply
                        // changed that word.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        QueueIndex = BitConverter.ToInt32(RAData, 0);
                        // The status words start right after the transition parameter slot: Done
                        // at 1108, Busy at 1112, Active at 1116, CommandAborted at 1120, Error at
                        // 1124 and ErrorID at 1128. A flag is true only when its word is exactly
                        // 1. Any other value, such as 2 or -1, reads as false.
                        KSMSharedMem.Seek(APIOffset + 1108, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Done = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1112, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Busy = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1116, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Active = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1120, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1124, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Error = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1128, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        // ErrorID is read as a 32-bit int and cast to 16 bits. In the default
                        // unchecked context this keeps only the low half, so 0x00010005 becomes 5.
                        ErrorID = (UInt16)BitConverter.ToInt32(RAData, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The mutex is released only after every reply field has been copied into
                        // the ref parameters.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception thrown while the mutex is held ends up here and is
                        // reported as mcLinkBusy, not as its real cause. The mutex is released so
                        // that later calls are not locked out.
                        Error = true;
                        ErrorID = (UInt16)MC_Error.mcLinkBusy; hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
            #endregion

            #region [MoveCircularAdditive]

            /// <summary>
            /// Does the performing of MoveCircularAdditive.
            /// </summary>
            public void MoveCircularAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode,
            int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity,
            double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode,
            MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy,
            ref bool Active, ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID)
            {
                // As in MoveCircularRelative, only Done is cleared up front, and each exit path
                // sets Error and ErrorID.
                Done = false;

                // The same lock, link check and one-second mutex wait guard this command, with the
                // same error codes on failure.
                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true; ErrorID = (UInt16)MC_Error.mcWrongEnvironment;
                        return;
                    }

                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true; ErrorID = (UInt16)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        // Only the command code differs from MoveCircularRelative. The layout,
                        // offsets and handshake are identical, so the reader tells the two apart
                        // by the word at offset 0 alone.
                        byte[] CmdWr = BitConverter.GetBytes((int)KSFunctions.eMC_MoveCircularAdditive);
                        byte[] RAData = new byte[4];
                        byte[] DAData = new byte[8];
                        byte[] MemSerialize = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Zeroing the block first means unused point slots and an absent
                        // transition parameter read as zero.
                        KSMSharedMem.Write(MemSerialize, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdWr, 0, CmdWr.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)CircMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        // As in the relative variant, aux points land at 28 + 8i and end points at
                        // 540 + 8i. The smaller of Length and each array's length sets how many
                        // points are written.
                        for (int i = 0; i < Length && i < AuxPoint.Length; i++)
                        {
                            KSMSharedMem.Seek(APIOffset + ((7 + (i * 2)) * (8 / 2)), SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(AuxPoint[i]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        for (int i = 0; i < Length && i < EndPoint.Length; i++)
                        {
                            KSMSharedMem.Seek(APIOffset + ((135 + (i * 2)) * (8 / 2)), SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(EndPoint[i]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        // PathChoice at 1052, four doubles from 1056 to 1087, and three enum ints
                        // at 1088, 1092 and 1096, exactly as in MoveCircularRelative.
                        KSMSharedMem.Seek(APIOffset + 1052, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)PathChoice);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1056, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1064, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1072, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1080, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1088, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)CoordSystem);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1092, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)BufferMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1096, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)TransitionMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        // Only TransitionParameter[0] is sent, at 1100. A null or empty array
                        // leaves that slot zero.
                        if (TransitionParameter != null && TransitionParameter.Length > 0)
                        {
                            KSMSharedMem.Seek(APIOffset + 1100, SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(TransitionParameter[0]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The acknowledgement event is reset before the command event is set, so
                        // only an acknowledgement for this command ends the ten-second wait.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (UInt16)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        // The reply offsets match MoveCircularRelative: QueueIndex at 12, then the
                        // status words from 1108 to 1128. Each flag counts as true only when its
                        // word equals 1.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        QueueIndex = BitConverter.ToInt32(RAData, 0);
                        KSMSharedMem.Seek(APIOffset + 1108, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Done = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1112, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Busy = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1116, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Active = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1120, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1124, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Error = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1128, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(RAData, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception while the mutex is held is reported as mcLinkBusy, and the
                        // mutex is released here.
                        Error = true;
                        ErrorID = (UInt16)MC_Error.mcLinkBusy; hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
            #endregion

            #region [MoveHelicalAbsolute]

            /// <summary>
            /// Does the performing of MoveHelicalAbsolute.
            /// </summary>
            public void MoveHelicalAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode,
            int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Depth,
            double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem,
            MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done,
            ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID)
            {
                // As in the circular methods, Done starts false, and Error and ErrorID are
                // assigned on every exit path.
                Done = false;

                // The lock, the link check and the one-second mutex wait behave exactly as in the
                // circular methods.
                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true; ErrorID = (UInt16)MC_Error.mcWrongEnvironment;
                        return;
                    }

                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true; ErrorID = (UInt16)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        // The header and point areas up to 1055 use the circular layout. Only the
                        // command code and the fields from 1056 onward differ.
                        byte[] CmdWr = BitConverter.GetBytes((int)KSFunctions.eMC_MoveHelicalAbsolute);
                        byte[] RAData = new byte[4];
                        byte[] DAData = new byte[8];
                        byte[] MemSerialize = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(MemSerialize, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdWr, 0, CmdWr.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)CircMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        // Points are packed as before, aux at 28 + 8i and end at 540 + 8i. Each
                        // loop is bounded by Length and by its array's length.
                        for (int i = 0; i < Length && i < AuxPoint.Length; i++)
                        {
                            KSMSharedMem.Seek(APIOffset + ((7 + (i * 2)) * (8 / 2)), SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(AuxPoint[i]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        for (int i = 0; i < Length && i < EndPoint.Length; i++)
                        {
                            KSMSharedMem.Seek(APIOffset + ((135 + (i * 2)) * (8 / 2)), SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(EndPoint[i]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        // PathChoice keeps offset 1052. Depth and Pitch take the doubles at 1056
                        // and 1064, the slots where the circular layout puts Velocity and
                        // Acceleration.
                        KSMSharedMem.Seek(APIOffset + 1052, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)PathChoice);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1056, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Depth);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1064, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Pitch);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1072, SeekOrigin.Begin);
                        // Because of those two extra doubles, Velocity through Jerk sit 16 bytes
                        // later: 1072, 1080, 1088 and 1096 instead of 1056 to 1080.
                        DAData = (byte[])BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1080, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1088, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1096, SeekOrigin.Begin);
                        DAData = (byte[])BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(DAData, 0, DAData.Length);
                        // The enum ints move by the same 16 bytes: CoordSystem at 1104, BufferMode
                        // at 1108 and TransitionMode at 1112. BufferMode at 1108 overlaps the
                        // circular layout's Done word, but the command code tells the reader which
                        // layout applies.
                        KSMSharedMem.Seek(APIOffset + 1104, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)CoordSystem);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1108, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)BufferMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        KSMSharedMem.Seek(APIOffset + 1112, SeekOrigin.Begin);
                        RAData = (byte[])BitConverter.GetBytes((int)TransitionMode);
                        KSMSharedMem.Write(RAData, 0, RAData.Length);
                        // The single transition parameter goes to 1116, which is 1100 + 16, and
                        // occupies bytes 1116 to 1123. It stays zero when the array is null or
                        // empty.
                        if (TransitionParameter != null && TransitionParameter.Length > 0)
                        {
                            KSMSharedMem.Seek(APIOffset + 1116, SeekOrigin.Begin);
                            DAData = (byte[])BitConverter.GetBytes(TransitionParameter[0]);
                            KSMSharedMem.Write(DAData, 0, DAData.Length);
                        }
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The same reset-then-set order and ten-second acknowledgement wait as in
                        // the circular methods.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (UInt16)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        // QueueIndex is read back from offset 12 as in the circular methods,
                        // because the header does not shift.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        QueueIndex = BitConverter.ToInt32(RAData, 0);
                        // The status words also move 16 bytes later. Done is at 1108 + 16 = 1124,
                        // followed by Busy at 1128, Active at 1132, CommandAborted at 1136, Error
                        // at 1140 and ErrorID at 1144.
                        KSMSharedMem.Seek(APIOffset + 1124, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Done = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1128, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Busy = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1132, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Active = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1136, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1140, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        Error = (BitConverter.ToInt32(RAData, 0) == 1);
                        KSMSharedMem.Seek(APIOffset + 1144, SeekOrigin.Begin);
                        KSMSharedMem.Read(RAData, 0, 4);
                        // ErrorID is truncated to its low 16 bits, just as in the circular
                        // methods.
                        ErrorID = (UInt16)BitConverter.ToInt32(RAData, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Exceptions while the mutex is held are reported as mcLinkBusy, and the
                        // mutex is released before returning.
                        Error = true;
                        ErrorID = (UInt16)MC_Error.mcLinkBusy; hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
            #endregion
        }
    }
}
