/*
 * Sends single-axis commands to a separate command processor through a shared memory block, one
 * request-and-reply exchange per call, and turns the reply into a KsError or a KsReturn<uint>.
 * Every method follows the same sequence: check that the subsystem runs, take the in-process lock
 * on CmdMemory, then take CmdMutex. It then zeroes the block and writes the function code at
 * offset 0, the axis index at offset 8 and any value at offset 12. Next it signals CmdReqEvt and
 * waits for CmdAckEvt. After the acknowledge, the error code is read from offset 4 and, for reads,
 * the result from offset 12. CmdMemory, CmdMutex and both events are shared by all these methods,
 * so the block carries only one command at a time.
 */
using System;
using System.IO;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi
    {
        #region Subphase 3 - write axis control word
        /// <summary>
        /// Write axis control word
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Control word value</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisControlWord(int Index, ushort Value)
        {
            // Checked before any lock is taken, so a stopped subsystem is reported at once without
            // touching the shared block.
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            // The monitor on CmdMemory orders the threads of this process. It also keeps the mutex
            // wait and every ReleaseMutex below on the same thread, which a mutex requires for
            // release.
            lock (CmdMemory)
            {
                // CmdMutex guards the command block itself. After one second without it the call
                // gives up with errLinkBusy; nothing has been written yet at that point, so there
                // is nothing to release.
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //command 
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisControlWord);
                    // A zeroed buffer the size of the whole block. Writing it first wipes the
                    // previous command's parameters and reply, so any byte this command does not
                    // set, such as the upper half of a 2-byte value slot, reads as zero.
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The function code fills the first four bytes; offset 4 stays zero here and
                    // is where the reply error code comes back.
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_CONTROLWORD
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Axis index as a 4-byte int at offset 8, the same slot in every method of
                    // this group.
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Value is a ushort, so BitConverter yields two bytes: only offsets 12 and 13
                    // are written and 14 and 15 keep the zeros from the clear step. For example
                    // 0x000F becomes bytes 0F 00 on a little-endian machine.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // A zero-timeout wait only polls. If the acknowledge event is auto-reset, this
                    // consumes a signal left over from an earlier exchange, so the wait after the
                    // request succeeds only on an acknowledge raised for this command.
                    CmdAckEvt.WaitOne(0);
                    // Setting the request event hands the prepared block to the other side, so all
                    // parameters must be written before this point.
                    CmdReqEvt.Set();

                    // Waits up to ten seconds for the acknowledge. On timeout the reply bytes are
                    // not read, and the request stays in the block until the next command clears
                    // it under the mutex.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released exactly once on each exit after it was taken: here
                        // on timeout, below on success, and in the catch on an exception.
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // A fresh 4-byte buffer is needed because data now holds only the two bytes of
                    // the ushort value, too short for the four-byte reply.
                    data = new byte[4];
                    CmdMemory.Read(data, 0, 4);

                    // Puts the stream position back at the block start, as after the request was
                    // written, so the stream rests at offset 0 between exchanges.
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The four reply bytes are read as a signed int in machine byte order and cast
                    // straight to KsError; a number with no named member still casts without
                    // error.
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    // Any exception after the mutex is taken, for example from a stream call,
                    // releases the mutex so later calls do not fail with errLinkBusy, and maps to
                    // errFailed.
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - write axis target position
        /// <summary>
        /// Write axis target position
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Value position</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisTargetPosition(int Index, int Value)
        {
            // Running check, then lock, then mutex is the order in every method of this group.
            // Keeping it the same keeps the nesting of the two locks consistent across callers.
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //command 
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisTargetPosition);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);//command id
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Value is an int here, so all four bytes 12 to 15 are written; for example
                    // 1000 becomes E8 03 00 00 in little-endian order.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // data still holds the four bytes of Value, so it is reused as the reply
                    // buffer. If Value's type became narrower than four bytes, this Read would
                    // throw and the call would return errFailed.
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - write axis target velocity
        /// <summary>
        /// Write axis target velocity
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Velocity value</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisTargetVelocity(int Index, int Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                // Same one-second limit as every other command; a caller holding the mutex longer,
                // up to the ten-second acknowledge wait, makes this call return errLinkBusy.
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //command
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisTargetVelocity);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_TARGETVELOCITY
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The velocity is an int, so the full four-byte slot at offset 12 is written
                    // and the reply read below can reuse data.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Reads the error code into the buffer that carried the velocity; it is
                    // exactly four bytes long because Value is an int.
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - write axis target Torque
        /// <summary>
        /// Write axis target Torque
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Torque value</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisTargetTorque(int Index, short Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //Command 
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisTargetTorque);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_TARGETTORQUE
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The torque is a short: two bytes go to offsets 12 and 13, e.g. -5 becomes FB
                    // FF on a little-endian machine. Offsets 14 and 15 stay zero from the clear
                    // step, so the slot is not a sign-extended 32-bit value.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // New 4-byte buffer, since data holds just the two torque bytes.
                    data = new byte[4];
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - write axis torque offset
        /// <summary>
        /// Write axis torque offset
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Torque value</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisTorqueOffset(int Index, short Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //Command 
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisTorqueOffset);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_TORQUEOFFSET
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Same two-byte layout as the target torque; the request differs only in its
                    // function code.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    data = new byte[4];
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // Returns whatever error code sits at offset 4 after the acknowledge; if the
                    // other side left that slot untouched, it is the zero written by the clear
                    // step.
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - write axis max torque
        /// <summary>
        /// Write axis max torque
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Max torque value</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisMaxTorque(int Index, short Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //Command
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisMaxTorque);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_MAXTORQUE
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Max torque is a short, so only offsets 12 and 13 carry it.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        // A timed-out exchange neither clears the block nor resets the request
                        // event; the next command rewrites the block from scratch.
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    data = new byte[4];
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - write axis max current
        /// <summary>
        /// Write axis max current
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Max current value</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisMaxCurrent(int Index, short Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //command 
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisMaxCurrent);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_MAXCURRENT
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Max current is passed as a short like the torque values, occupying offsets
                    // 12 and 13 only.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    data = new byte[4];
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - write axis touch probe control
        /// <summary>
        /// Write axis touch probe control value
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Value touch probe control</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisTouchProbeControl(int Index, ushort Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //command 
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisTouchProbeControl);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command = EXT_CMD_WR_AX_TOUCHPROBECNTR
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // A ushort like the control word: two bytes at offset 12, upper two bytes of
                    // the slot zero.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    data = new byte[4];
                    // The reply code is read only after the acknowledge, because before it offset
                    // 4 still holds the zero from the clear step.
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - write axis modes of operation
        /// <summary>
        /// Write axis modes of operation
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Modes of operation</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisMop(int Index, byte Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //command
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisMop);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_MOPS
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // BitConverter has no overload for a single byte, so Value is widened to a
                    // wider integral type and written as more than one byte. The mode sits in the
                    // low byte, first at offset 12 on a little-endian machine, and the rest are
                    // zero.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    data = new byte[4];
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion

        #region Subphase 3 - read outputs
        /// <summary>
        /// Read axis digital outputs (Read 32bit digital outputs word/tag)
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <returns>Return k scalar with value</returns>
        public KsReturn<uint> ReadAxisOutputs(int Index)
        {
            // Failures here build a KsReturn from the error alone, with no value argument.
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<uint>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<uint>(KsError.errLinkBusy);

                try
                {
                    //command 
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctReadAxisOutputs);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_RD_AX_OUTPUTS
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Only the axis index is sent. Offset 12 stays zero from the clear step and is
                    // where the outputs word comes back.
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }

                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // data is the four-byte array from the index conversion, reused to receive the
                    // 32-bit outputs word from offset 12. It must be read after the acknowledge,
                    // since before it the slot holds the zeros written above.
                    CmdMemory.Read(data, 0, 4);

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // The error code gets its own buffer so the outputs word just read into data
                    // is kept.
                    byte[] error = new byte[4];
                    CmdMemory.Read(error, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // Both parts come from the reply: the error from offset 4 and the outputs word
                    // from offset 12 as an unsigned 32-bit value. The value is passed along even
                    // when the error code is non-zero.
                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(error, 0), BitConverter.ToUInt32(data, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<uint>(KsError.errFailed);
                }
            }
        }
        #endregion

        #region Subphase 3 - write outputs
        /// <summary>
        /// Write axis digital outputs (Write 32bit digital outputs word/tag)
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Value to write</param>
        /// <returns>Return error code</returns>
        public KsError WriteAxisOutputs(int Index, uint Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //command 
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisOutputs);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_OUTPUTS
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The outputs word is a uint, so all four bytes 12 to 15 are written; for
                    // example 0x00000005 sets bits 0 and 2 of the word.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // data is four bytes long because it came from the uint conversion, so it can
                    // hold the reply code.
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion
        #region Subphase 3 - Write axes profile velocity
        /// <summary>
        /// Write an axis profile velocity value
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Value">Value to write</param>
        /// <returns>Return an error code</returns>
        public KsError WriteAxisProfileVelocity(int Index, int Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    //command
                    byte[] data = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisProfileVelocity);
                    byte[] clear = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clear, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);  // Command ID = EXT_CMD_WR_AX_PROFILEVELOCITY
                    //Parameter 0
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    //Parameter 1
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The profile velocity is an int, so the full four-byte slot at offset 12 is
                    // written.
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    //Parameter 0
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Reuses the four-byte value buffer for the reply code, as the other
                    // int-valued writes do.
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion
    }
}
