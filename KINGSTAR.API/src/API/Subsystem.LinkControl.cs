/*
 * Drives an EtherCAT link that another component runs, by exchanging commands through the shared
 * memory stream KSMSharedMem and the event pair hAPICmdEvt/hAPIAckEvt. Each command method takes
 * MemoryLock and then hAPIMutex (waiting at most 1 s), confirms CheckLinkStatus, and zeroes
 * APISMemSize bytes at APIOffset. It then writes a 4-byte KSFunctions code at APIOffset and any
 * argument at APIOffset + 8, resets the acknowledge event, signals the command event and waits for
 * the acknowledgement. The 4-byte result is read back from APIOffset + 4. Dispose and Unlink close
 * the shared handles and streams, and RtxStop shuts down the real-time subsystem through mRTX.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime;
using RennoLix.RTX64;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.Control;
using System.Threading;
using System.IO.MemoryMappedFiles;

namespace RennoLix.KINGSTAR.API
{
    using static Subsystem;
    public partial class Subsystem : IApiSubsystem
    {
        public partial class EtherCATLink : IEtherCATLink
        {
            /// <summary>
            /// Sends eKSEnableAutoConfig with the flag as a 4-byte integer at APIOffset + 8 and
            /// returns the code the link writes at APIOffset + 4; timeouts and exceptions come back
            /// as ReturnCode values rather than exceptions.
            /// </summary>
            public ReturnCode EnableAutoConfig(bool Active)
            {
                // A null mutex means no link handles are open, for example after Dispose or before
                // any connection, so nothing is touched.
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                // MemoryLock serialises threads of this process; hAPIMutex is then held for the
                // whole write–signal–read exchange so the command block is not overwritten
                // mid-exchange.
                lock (MemoryLock)
                {
                    // Gives up after 1000 ms; the caller gets LinkBusy and may retry.
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        // Every early return inside the try releases the mutex itself, because
                        // there is no finally block to do it.
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Maps the bool to 0 or 1 so the argument slot always holds a full 4-byte
                        // integer.
                        int Value = 0;
                        if (Active == true)
                            Value = 1;
                        // The function code is serialised with BitConverter in machine byte order,
                        // so the reader of the block must use the same order.
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eKSEnableAutoConfig);
                        byte[] byteData = new byte[APISMemSize];
                        // Clearing the whole block first ensures that bytes not written by this
                        // command, including the result slot at + 4, read as zero instead of
                        // holding data left by the previous command.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        // Block layout used throughout: + 0 function code, + 4 result, + 8 first
                        // argument. For Active = true the argument bytes are the int 1.
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        data = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Resetting the acknowledge event before signalling the command means an
                        // acknowledgement left over from an earlier exchange cannot be taken as
                        // the reply to this one.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Waits up to 10 s for the link to process the command; on timeout the
                        // result slot is not read and Failed is returned.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        // The 4-byte data array is reused as the read buffer; only its first four
                        // bytes are filled and converted.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // The integer from the result slot is cast straight to ReturnCode, so any
                        // value the link writes is passed through unchecked.
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        // Any exception during the exchange releases the mutex and is reported as
                        // Failed.
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }
            /// <summary>
            /// Same handshake as EnableAutoConfig with function code eEnableDcMasterShift; the flag
            /// goes as 0 or 1 at APIOffset + 8.
            /// </summary>
            public ReturnCode EnableDcMasterShift(bool Active)
            {
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        int Value = 0;
                        if (Active == true)
                            Value = 1;
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eEnableDcMasterShift);
                        byte[] byteData = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        data = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }
            /// <summary>
            /// Same handshake with function code eEnableDcCheck and a 0 or 1 flag at APIOffset + 8.
            /// </summary>
            public ReturnCode EnableDcCheck(bool Active)
            {
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        int Value = 0;
                        if (Active == true)
                            Value = 1;
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eEnableDcCheck);
                        byte[] byteData = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        data = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }
            /// <summary>
            /// Sends eKSStart with no argument; because the block was cleared, the argument area
            /// from APIOffset + 8 reads as zero.
            /// </summary>
            public ReturnCode Start()
            {
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eKSStart);
                        byte[] byteData = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }
            /// <summary>
            /// Starts the link from a named configuration, writing the string as ASCII at APIOffset
            /// + 8. It repeats the whole exchange while the link answers mcLinkBusy, and returns
            /// MC_Error codes instead of ReturnCode.
            /// </summary>
            public MC_Error StartFromConfiguration(string Configuration)
            {
                // Starting at mcLinkBusy makes the loop body run at least once.
                MC_Error ret = MC_Error.mcLinkBusy;
                // Only a mcLinkBusy answer from the link loops; a mutex timeout inside the body
                // returns mcLinkBusy directly and ends the call.
                while (ret == MC_Error.mcLinkBusy)
                {
                    lock (MemoryLock)
                    {
                        // No try/catch here, so an exception from the stream or the events
                        // propagates to the caller.
                        if (!hAPIMutex.WaitOne(1000))
                        {
                            return MC_Error.mcLinkBusy;
                        }
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return MC_Error.mcWrongEnvironment;
                        }
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eStartFromConfiguration);
                        byte[] byteData = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        data = new byte[256];
                        // A null configuration is sent as an empty string, leaving the argument
                        // area all zero from the earlier clear.
                        if (Configuration == null)
                            Configuration = "";
                        // The string is written without an explicit terminator; the bytes after it
                        // stay zero from the clear. For "abc", bytes + 8 to + 10 hold the
                        // characters and + 11 onward stay zero.
                        data = Encoding.ASCII.GetBytes(Configuration);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Starting from a configuration gets a 60 s wait instead of the 10 s used
                        // by the other commands, and a timeout maps to mcTimeout.
                        if (!hAPIAckEvt.WaitOne(60000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return (MC_Error.mcTimeout);
                        }
                        // A fresh 4-byte buffer is needed because data currently holds the encoded
                        // configuration string, whose length can be anything.
                        data = new byte[4];
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        ret = (MC_Error)BitConverter.ToInt32(data, 0);
                    }
                    // Waits 100 ms between busy retries, outside MemoryLock, so other threads can
                    // use the link meanwhile; there is no retry limit.
                    if (ret == MC_Error.mcLinkBusy) Thread.Sleep(100);
                }
                return (ret);
            }
            /// <summary>
            /// Sends eGetStartupError and reads three fields back: an error code at APIOffset + 8,
            /// a 64-byte ASCII message at APIOffset + 12, and the return code at APIOffset + 4. The
            /// ref outputs are assigned only when the acknowledgement arrives without an exception.
            /// </summary>
            public ReturnCode GetStartupError(ref StartLinkError ErrorCode, ref string ErrorMessage)
            {
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eGetStartupError);
                        byte[] byteData = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        // The code reads this reply block after the acknowledgement, from the same
                        // area that carried arguments in the other commands.
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        ErrorCode = (StartLinkError)BitConverter.ToInt32(data, 0);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // The message field is a fixed 64 bytes; shorter messages are padded with
                        // zero bytes.
                        byte[] ArrayChar = new byte[64];
                        KSMSharedMem.Read(ArrayChar, 0, 64);
                        // Trim('\0') removes zero padding at both ends, so a message of "Timeout"
                        // followed by 57 zero bytes becomes "Timeout"; zeros inside the text are
                        // kept.
                        ErrorMessage = new string(Encoding.ASCII.GetChars(ArrayChar)).Trim('\0');
                        ErrorCode = (StartLinkError)BitConverter.ToInt32(data, 0);
                        // data is reused a second time, now for the return code, after ErrorCode
                        // has already been taken from it.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }
            /// <summary>
            /// Sends eKSRestart with no argument and returns the link's reply code.
            /// </summary>
            public ReturnCode Restart()
            {
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eKSRestart);
                        byte[] byteData = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }
            /// <summary>
            /// Sends eKSRestartSlave with the slave id as a 4-byte integer at APIOffset + 8.
            /// </summary>
            public ReturnCode RestartSlave(int SlaveId)
            {
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eKSRestartSlave);
                        byte[] byteData = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // SlaveId is passed through unchecked; any range check is left to the
                        // link.
                        data = BitConverter.GetBytes(SlaveId);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }
            /// <summary>
            /// Sends eKSStop and returns the link's reply code; the handles stay open so the link
            /// can be used again.
            /// </summary>
            public ReturnCode Stop()
            {
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        byte[] data = BitConverter.GetBytes((int)KSFunctions.eKSStop);
                        byte[] byteData = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byteData, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }
            /// <summary>
            /// Sends eKSStop, raises a flag byte, waits for the flag to clear, then closes and
            /// releases every shared handle and stream. NoError is returned only if the flag reads
            /// zero by the end of polling.
            /// </summary>
            public ReturnCode Dispose()
            {
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    // No CheckLinkStatus here; the stop is sent whatever the link status is.
                    if (!hAPIMutex.WaitOne(1000))
                        return (ReturnCode.LinkBusy);
                    byte[] data = BitConverter.GetBytes((int)KSFunctions.eKSStop);
                    byte[] byteData = new byte[APISMemSize];
                    byte[] ret = new byte[1] { 0x1 };
                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                    KSMSharedMem.Write(byteData, 0, APISMemSize);
                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                    KSMSharedMem.Write(data, 0, data.Length);
                    // Unlike the other offsets, this seek is absolute: the byte at stream position
                    // 1 is set to 1 before the command is signalled.
                    KSMSharedMem.Seek(1, SeekOrigin.Begin);
                    KSMSharedMem.Write(ret, 0, 1);
                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                    hAPIAckEvt.Reset();
                    hAPICmdEvt.Set();
                    // If the acknowledgement times out, the method returns before any handle is
                    // closed, so the link stays open.
                    if (!hAPIAckEvt.WaitOne(10000))
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                    // Polls the byte at stream position 0 every 100 ms, up to 50 times (about 5
                    // s). ret starts as 1, so at least one sleep and read always happen.
                    for (int i = 0; i < 50; i++)
                    {
                        if (ret[0] == 0)
                            break;
                        Thread.Sleep(100);
                        KSMSharedMem.Seek(0, SeekOrigin.Begin);
                        KSMSharedMem.Read(ret, 0, 1);
                    }
                    hAPIMutex.ReleaseMutex();
                    // Each group of closes sits in its own try so a failure in one group does not
                    // stop the later ones; within a group, an exception skips the remaining call.
                    try
                    {
                        hAPICmdEvt.Close();
                        hAPIAckEvt.Close();
                    }
                    catch { }
                    try
                    {
                        hAPIMutex.Close();
                        hPlcMutex.Close();
                    }
                    catch { }
                    try
                    {
                        KSMSharedMem.Close();
                        KsmPlcMemory.Close();
                    }
                    catch { }
                    try
                    {
                        KSMSharedMem.Dispose();
                        KsmPlcMemory.Dispose();
                    }
                    catch { }
                    // Only the two memory streams and the command event are set to null; the other
                    // handles are closed but keep their references.
                    KSMSharedMem = null;
                    KsmPlcMemory = null;
                    hAPICmdEvt = null;
                    // A nonzero byte after polling means no clear was seen within the 5 s,
                    // reported as Failed even though everything is already closed.
                    if (ret[0] != 0)
                        return (ReturnCode.Failed);
                    return (ReturnCode.NoError);
                }
            }
            /// <summary>
            /// Closes and releases the same handles and streams as Dispose without sending any
            /// command or taking hAPIMutex, and always reports NoError.
            /// </summary>
            public ReturnCode Unlink()
            {
                // Only MemoryLock is taken, so this excludes other threads of this process but not
                // other holders of hAPIMutex.
                lock (MemoryLock)
                {
                    // Close on a handle that is null throws and is swallowed here, so calling
                    // Unlink with nothing open still returns NoError.
                    try
                    {
                        hAPICmdEvt.Close();
                        hAPIAckEvt.Close();
                    }
                    catch { }
                    try
                    {
                        hAPIMutex.Close();
                        hPlcMutex.Close();
                    }
                    catch { }
                    try
                    {
                        KSMSharedMem.Close();
                        KsmPlcMemory.Close();
                    }
                    catch { }
                    try
                    {
                        KSMSharedMem.Dispose();
                        KsmPlcMemory.Dispose();
                    }
                    catch { }
                    KSMSharedMem = null;
                    KsmPlcMemory = null;
                    hAPICmdEvt = null;
                    return (ReturnCode.NoError);
                }
            }
            /// <summary>
            /// Stops the TCP/IP stack and then the subsystem held in mRTX, each only while its
            /// state is STARTED. Every exception is swallowed and NoError is always returned.
            /// </summary>
            public ReturnCode RtxStop()
            {
                // The TCP/IP stack is stopped first, in a separate try, so a failure there does
                // not prevent the subsystem stop below.
                try
                {
                    if (mRTX.State == SubsystemState.STARTED)
                    {
                        mRTX.StopTcpipStack();
                    }
                }
                catch { }
                try
                {
                    if (mRTX.State == SubsystemState.STARTED)
                    {
                        mRTX.Stop();
                    }
                    // Waits up to 50 × 100 ms, about 5 s, for the state to leave STARTED; if it
                    // never does, the loop simply ends.
                    for (int i = 0; i < 50; i++)
                    {
                        if (mRTX.State != SubsystemState.STARTED)
                            break;
                        Thread.Sleep(100);
                    }
                }
                catch { }
                // The result does not reflect whether the subsystem actually stopped; callers must
                // check mRTX.State if they need to know.
                return (ReturnCode.NoError);
            }
        }
    }
}
