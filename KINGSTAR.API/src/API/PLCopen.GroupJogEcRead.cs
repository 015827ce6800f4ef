/*
 * Sends axes-group jog and inch commands, and EtherCAT object-dictionary byte and word reads, to a
 * controller through a shared-memory block, with one request/acknowledge exchange per call. Each
 * method takes MemoryLock, checks the link, then waits up to one second for hAPIMutex before it
 * touches KSMSharedMem. It zeroes APISMemSize bytes at APIOffset, writes a function code at offset
 * 0 and its arguments at fixed byte offsets, resets hAPIAckEvt, sets hAPICmdEvt and waits up to
 * ten seconds for the acknowledgement. It then reads the queue index, status flags and any value
 * back from fixed offsets in the same block, and releases the mutex. Results come back only
 * through ref parameters; link, mutex, timeout and exception failures set Error and an MC_Error
 * code instead.
 */
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using Microsoft.Win32.SafeHandles;
using System.Collections;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        #region PLCopen

        public partial class PLCopen : IPLCopen
        {
            /// <summary>
            /// An axes group jog command
            /// </summary>
            /// <param name="Index">Index of Axes group</param>
            /// <param name="QueueIndex">0, 1, 2</param>
            /// <param name="JogForward">TRUE - Jog along positive direction</param>
            /// <param name="JogBackward">TRUE - Jog along negative direction</param>
            /// <param name="Length">Jog velocity array length</param>
            /// <param name="Velocity">Jog velocity of each axis</param>
            /// <param name="Acceleration">Jog before constant acceleration, together with specified Deceleration</param>
            /// <param name="Deceleration">Jog before constant deceleration, together with specified Acceleration</param>
            /// <param name="Jerk">Jog velocity time filter</param>
            /// <param name="CoordSystem">Coordinate System</param>
            /// <param name="InVelocity">InVelocity indicator</param>
            /// <param name="Done">Done indicator</param>
            /// <param name="Busy">Busy indicator</param>
            /// <param name="CommandAborted">CommandAborted indicator</param>
            /// <param name="Error">Error indicator</param>
            /// <param name="ErrorID">Error code</param>
            public void GroupJog(int Index, ref int QueueIndex, bool JogForward, bool JogBackward, int Length, double[] Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
            {
                // Cleared first so that any early return below reports Done as false; the other
                // ref outputs, Error included, keep the caller's values unless a later step sets
                // them.
                Done = false;

                // MemoryLock keeps threads of this process from interleaving their seeks and
                // writes on the shared stream; hAPIMutex is then taken inside it with a timeout,
                // so a mutex that is already held makes the call fail after one second instead of
                // blocking.
                lock (MemoryLock)
                {
                    // No exchange is attempted when CheckLinkStatus reports false; the mutex has
                    // not been taken yet, so nothing needs releasing on this path.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }

                    // On timeout the mutex is not owned, so this return must not call
                    // ReleaseMutex; each path past this point calls ReleaseMutex before it
                    // returns.
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }

                    try
                    {
                        // Request layout: function code at 0, Index at 8, QueueIndex at 12, the
                        // two jog flags at 16 and 20, Length at 24, velocities from 28, then
                        // Acceleration at 540, Deceleration at 548, Jerk at 556 and CoordSystem at
                        // 564; results start at 568.
                        byte[] StdID = BitConverter.GetBytes((int)KSFunctions.eMC_GroupJog);
                        byte[] WriteUint32Data = new byte[4];
                        byte[] WriteFLOATData = new byte[8];
                        // A fresh zeroed buffer the size of the whole block; writing it first
                        // clears every byte left by an earlier command, so any slot this call does
                        // not write reads as zero.
                        byte[] EmptyArray = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(EmptyArray, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(StdID, 0, StdID.Length);

                        //Index
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        //Queue Index
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // GetBytes(bool) yields a single byte (1 or 0), so only the first byte of
                        // this 4-byte slot is written; the other three stay zero from the clear
                        // above, and on a little-endian machine the slot reads as an int of 1 or
                        // 0.
                        WriteUint32Data = BitConverter.GetBytes(JogForward ? true : false);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(JogBackward ? true : false);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        // Length is written as passed, even when Velocity is shorter; the
                        // controller sees the requested count while the loop copies only the
                        // entries that exist.
                        WriteUint32Data = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        // Copies min(Length, Velocity.Length) entries. Because Length is tested
                        // first, a Length of 0 or less skips the loop without touching Velocity,
                        // so a null array passes then; with a positive Length a null array throws
                        // and is reported through the catch as mcLinkBusy.
                        for (int i = 0; i < Length && i < Velocity.Length; i++)
                        {
                            // Entry i lands at (7 + 2i) * 4 = 28 + 8i bytes, one 8-byte double per
                            // axis: i = 0 at 28, i = 1 at 36, i = 63 at 532. The area from 28 up
                            // to 540 holds 64 such slots before Acceleration.
                            KSMSharedMem.Seek(APIOffset + (7 + i * 2) * 4, SeekOrigin.Begin);
                            WriteFLOATData = BitConverter.GetBytes(Velocity[i]);
                            KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);
                        }

                        KSMSharedMem.Seek(APIOffset + 540, SeekOrigin.Begin);
                        WriteFLOATData = BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);

                        KSMSharedMem.Seek(APIOffset + 548, SeekOrigin.Begin);
                        WriteFLOATData = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);

                        KSMSharedMem.Seek(APIOffset + 556, SeekOrigin.Begin);
                        WriteFLOATData = BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);

                        KSMSharedMem.Seek(APIOffset + 564, SeekOrigin.Begin);
                        // The enum goes out as a 4-byte unsigned value. It also leaves
                        // WriteUint32Data as a 4-byte array, which the reads below reuse as their
                        // buffer.
                        WriteUint32Data = BitConverter.GetBytes((uint)CoordSystem);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        // Puts the stream position back at the block start before the block is
                        // handed to the controller.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Resetting the acknowledgement before raising the command event keeps a
                        // leftover signal from an earlier exchange from satisfying the wait below.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Waits up to ten seconds. On timeout the request stays in the block and
                        // the mutex is released; only Error and ErrorID change, and Done stays
                        // false.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // QueueIndex is in-out: the slot at offset 12 that carried the caller's
                        // value is read back after the acknowledgement, so whatever the controller
                        // left there replaces it.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        QueueIndex = BitConverter.ToInt32(WriteUint32Data, 0);

                        #region Update data from controller

                        KSMSharedMem.Seek(APIOffset + 568, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // A status slot counts as true only when it holds exactly 1; 0 and any
                        // other value read as false.
                        InVelocity = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 572, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Done = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 576, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Busy = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 580, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 584, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Error = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 588, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // The 32-bit slot is cut to its low 16 bits, so 0x00012345 becomes 0x2345.
                        ErrorID = (ushort)BitConverter.ToInt32(WriteUint32Data, 0);

                        // Leaves the stream at the block start, the same position it had before
                        // the results were read.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        #endregion

                        // Released only after every result has been read, so no other holder of
                        // the mutex can overwrite the block while it is still being read.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception between taking the mutex and the last read, such as a
                        // stream error or a null Velocity with a positive Length, is reported as
                        // mcLinkBusy, and the mutex is released so later calls are not locked out.
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// An axes group inch command
            /// </summary>
            /// <param name="Index">Index of Axes group</param>
            /// <param name="QueueIndex">0, 1, 2</param>
            /// <param name="InchForward">TRUE - Inch along positive direction</param>
            /// <param name="InchBackward">TRUE - Inch along negative direction</param>
            /// <param name="Length">Inch distance/velocity array length</param>
            /// <param name="Distance">Inch distance of each axis</param>
            /// <param name="Velocity">Inch velocity of each axis</param>
            /// <param name="Acceleration">Inch before constant acceleration, together with specified Deceleration</param>
            /// <param name="Deceleration">Inch before constant deceleration, together with specified Acceleration</param>
            /// <param name="Jerk">Inch velocity time filter</param>
            /// <param name="CoordSystem">Coordinate System</param>
            /// <param name="InVelocity">InVelocity indicator</param>
            /// <param name="Done">Done indicator</param>
            /// <param name="Busy">Busy indicator</param>
            /// <param name="CommandAborted">CommandAborted indicator</param>
            /// <param name="Error">Error indicator</param>
            /// <param name="ErrorID">Error code</param>
            public void GroupInch(int Index, ref int QueueIndex, bool InchForward, bool InchBackward, int Length, double[] Distance, double[] Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
            {
                // Follows the same sequence as GroupJog: Done cleared, lock, link check,
                // one-second mutex wait, clear, write, signal, ten-second wait, read back; only
                // the layout differs, since it carries two per-axis arrays.
                Done = false;

                lock (MemoryLock)
                {
                    // A failed link check returns before the mutex is taken, so there is nothing
                    // to release.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }

                    // Same one-second wait as GroupJog; on timeout the mutex is not owned and is
                    // not released.
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }

                    try
                    {
                        // Request layout: code at 0, Index at 8, QueueIndex at 12, inch flags at
                        // 16 and 20, Length at 24, Distance from 28, Velocity from 540,
                        // Acceleration at 1052, Deceleration at 1060, Jerk at 1068, CoordSystem at
                        // 1076; results start at 1080.
                        byte[] StdID = BitConverter.GetBytes((int)KSFunctions.eMC_GroupInch);
                        byte[] WriteUint32Data = new byte[4];
                        byte[] WriteFLOATData = new byte[8];
                        // Zeroing the whole block matters more here, since Distance and Velocity
                        // slots beyond the copied entries must read as zero, not as values from an
                        // earlier command.
                        byte[] EmptyArray = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(EmptyArray, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(StdID, 0, StdID.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // Written as one byte over a zeroed 4-byte slot, exactly like the jog
                        // flags.
                        WriteUint32Data = BitConverter.GetBytes(InchForward ? true : false);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(InchBackward ? true : false);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        // One Length covers both arrays; each loop below stops at the shorter of
                        // Length and its own array, so Distance and Velocity may copy different
                        // counts.
                        WriteUint32Data = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        // A Length of 0 or less skips this loop before Distance is read, so a null
                        // array is only a problem with a positive Length, where it throws into the
                        // catch.
                        for (int i = 0; i < Length && i < Distance.Length; i++)
                        {
                            // Distance entry i goes to 28 + 8i; 64 slots fill 28 up to 540, where
                            // the velocity area begins.
                            KSMSharedMem.Seek(APIOffset + (7 + i * 2) * 4, SeekOrigin.Begin);
                            WriteFLOATData = BitConverter.GetBytes(Distance[i]);
                            KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);
                        }

                        for (int i = 0; i < Length && i < Velocity.Length; i++)
                        {
                            // (135 + 2i) * 4 = 540 + 8i: i = 0 at 540, i = 63 at 1044, ending at
                            // 1052 where Acceleration sits.
                            KSMSharedMem.Seek(APIOffset + (135 + i * 2) * 4, SeekOrigin.Begin);
                            WriteFLOATData = BitConverter.GetBytes(Velocity[i]);
                            KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);
                        }

                        KSMSharedMem.Seek(APIOffset + 1052, SeekOrigin.Begin);
                        WriteFLOATData = BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);

                        KSMSharedMem.Seek(APIOffset + 1060, SeekOrigin.Begin);
                        WriteFLOATData = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);

                        KSMSharedMem.Seek(APIOffset + 1068, SeekOrigin.Begin);
                        WriteFLOATData = BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(WriteFLOATData, 0, WriteFLOATData.Length);

                        KSMSharedMem.Seek(APIOffset + 1076, SeekOrigin.Begin);
                        // Also leaves WriteUint32Data at 4 bytes, which the reads after the
                        // acknowledgement rely on.
                        WriteUint32Data = BitConverter.GetBytes((uint)CoordSystem);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Reset before Set so that only an acknowledgement raised for this request
                        // ends the wait.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Up to ten seconds; on timeout only Error and ErrorID change and the
                        // mutex is released.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // QueueIndex is read back from the same offset 12 it was written to.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        QueueIndex = BitConverter.ToInt32(WriteUint32Data, 0);

                        #region Update data from controller

                        KSMSharedMem.Seek(APIOffset + 1080, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // Status slots sit at 1080 to 1100 because the request area here is
                        // larger; each counts as true only when it holds exactly 1.
                        InVelocity = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 1084, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Done = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 1088, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Busy = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 1092, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 1096, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Error = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 1100, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // Truncated to the low 16 bits, as in GroupJog.
                        ErrorID = (ushort)BitConverter.ToInt32(WriteUint32Data, 0);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        #endregion

                        // Released after all results are read.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Every exception is reported as mcLinkBusy, whatever its cause, and the
                        // mutex is released.
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Reads an 8-bits parameter from an EtherCAT axis
            /// </summary>
            /// <param name="Axis">Input type</param>
            /// <param name="Index">Index of Axis or Dummy Axis</param>
            /// <param name="QueueIndex">Queue Index</param>
            /// <param name="ObjectIndex">Index of object dictionary</param>
            /// <param name="SubIndex">Sub index of object dictionary</param>
            /// <param name="Done">Done indicator</param>
            /// <param name="Busy">Busy indicator</param>
            /// <param name="Error">Error indicator</param>
            /// <param name="ErrorID">Error code</param>
            /// <param name="Value">Specified parameter value</param>
            public void EC_ReadByteParameter(bool Axis, int Index, ref int QueueIndex, UInt16 ObjectIndex, byte SubIndex, ref bool Done, ref bool Busy, ref bool Error, ref UInt16 ErrorID, ref byte Value)
            {
                // Uses the same exchange with a small request; the outputs follow straight after
                // the inputs in the block.
                Done = false;

                lock (MemoryLock)
                {
                    // As above, a failed link check returns before the mutex is taken.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }

                    // A one-second wait; on timeout nothing is released because the mutex is not
                    // owned.
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }

                    try
                    {
                        // Layout: code at 0, Axis at 8, Index at 12, QueueIndex at 16, ObjectIndex
                        // at 20, SubIndex at 24; results Done at 28, Busy at 32, Error at 36,
                        // ErrorID at 40, Value at 44. Unlike the group commands, QueueIndex sits
                        // at 16 here.
                        byte[] StdID = BitConverter.GetBytes((int)KSFunctions.eEC_ReadByteParameter);
                        byte[] WriteUint32Data = new byte[4];
                        // Cleared block means offsets 4 to 7 and every result slot read as zero
                        // until the controller writes them.
                        byte[] EmptyArray = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(EmptyArray, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(StdID, 0, StdID.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // Axis is sent as a full 4-byte int of 1 or 0, not as the single byte used
                        // for the jog and inch flags.
                        WriteUint32Data = BitConverter.GetBytes((Axis) ? 1 : 0);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        // Widened to int so the 16-bit index fills a 4-byte slot, e.g. 0x1234 is
                        // written as 0x00001234.
                        WriteUint32Data = BitConverter.GetBytes((int)ObjectIndex);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        // The 8-bit sub-index is widened the same way, so the upper three bytes of
                        // the slot are zero.
                        WriteUint32Data = BitConverter.GetBytes((int)SubIndex);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Reset before Set so a stale acknowledgement cannot end the wait early.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // On timeout Value and the status outputs keep the caller's values; only
                        // Error and ErrorID change.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // QueueIndex is read back from offset 16, the slot it was written to.
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        QueueIndex = BitConverter.ToInt32(WriteUint32Data, 0);

                        #region Update data from controller

                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // True only when the slot holds exactly 1.
                        Done = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Busy = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Error = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // Truncated to the low 16 bits of the 32-bit slot.
                        ErrorID = (ushort)BitConverter.ToInt32(WriteUint32Data, 0);

                        KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // Takes the first byte of the 4-byte Value slot, which is the low-order
                        // byte on a little-endian machine; the higher bytes are ignored, so
                        // 0x000001FF yields 0xFF.
                        Value = WriteUint32Data[0];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        #endregion

                        // Released only after Value and all status slots have been read.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception is reported as mcLinkBusy and the mutex is released.
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Reads an 16-bits parameter from an EtherCAT axis
            /// </summary>
            /// <param name="Axis">Input type</param>
            /// <param name="Index">Index of Axis or Dummy Axis</param>
            /// <param name="QueueIndex">Queue Index</param>
            /// <param name="ObjectIndex">Index of object dictionary</param>
            /// <param name="SubIndex">Sub index of object dictionary</param>
            /// <param name="Done">Done indicator</param>
            /// <param name="Busy">Busy indicator</param>
            /// <param name="Error">Error indicator</param>
            /// <param name="ErrorID">Error code</param>
            /// <param name="Value">Specified parameter value</param>
            public void EC_ReadWordParameter(bool Axis, int Index, ref int QueueIndex, UInt16 ObjectIndex, byte SubIndex, ref bool Done, ref bool Busy, ref bool Error, ref UInt16 ErrorID, ref UInt16 Value)
            {
                // Same request and result layout as EC_ReadByteParameter; only the function code
                // and the width of Value differ.
                Done = false;

                lock (MemoryLock)
                {
                    // Returns before the mutex is taken, so nothing is released here.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }

                    // A one-second wait; on timeout the mutex is not owned and must not be
                    // released.
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }

                    try
                    {
                        // This function code is all that tells the controller to fill the Value
                        // slot with a 16-bit result instead of an 8-bit one.
                        byte[] StdID = BitConverter.GetBytes((int)KSFunctions.eEC_ReadWordParameter);
                        byte[] WriteUint32Data = new byte[4];
                        byte[] EmptyArray = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(EmptyArray, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(StdID, 0, StdID.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // Sent as a 4-byte int of 1 or 0.
                        WriteUint32Data = BitConverter.GetBytes((Axis) ? 1 : 0);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        // The 16-bit index is widened to fill the 4-byte slot at offset 20.
                        WriteUint32Data = BitConverter.GetBytes((int)ObjectIndex);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        WriteUint32Data = BitConverter.GetBytes((int)SubIndex);
                        KSMSharedMem.Write(WriteUint32Data, 0, WriteUint32Data.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Reset before Set so only this request's acknowledgement ends the wait.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Up to ten seconds; on timeout Value is left unchanged.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // QueueIndex comes back from offset 16, as in the byte read.
                        QueueIndex = BitConverter.ToInt32(WriteUint32Data, 0);

                        #region Update data from controller

                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // True only when the slot holds exactly 1.
                        Done = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Busy = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        Error = (BitConverter.ToInt32(WriteUint32Data, 0) == 1) ? true : false;

                        KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // Truncated to the low 16 bits.
                        ErrorID = (ushort)BitConverter.ToInt32(WriteUint32Data, 0);

                        KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(WriteUint32Data, 0, 4);
                        // The slot is read as an int and cut to 16 bits, so 0x0001ABCD gives
                        // 0xABCD.
                        Value = (ushort)BitConverter.ToInt32(WriteUint32Data, 0);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        #endregion

                        // Released after every result has been read.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception is reported as mcLinkBusy and the mutex is released before
                        // returning.
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
        }
        #endregion

    }

}
