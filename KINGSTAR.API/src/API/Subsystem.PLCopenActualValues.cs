using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class PLCopen : IPLCopen
        {
            /// <summary>
            /// Sets a digital output to a required value.
            /// </summary>
            /// <param name="Index">Integer<br/>Number o the board (index of slave chain) in the system.</param>
            /// <param name="QueueIndex">Integer<br/>Index of execution when buffers are used.</param>
            /// <param name="OutputNumber">Integer<br/>Number of the output channel or group of channels.<br/>Channel numbers start at 1 and increase sequentially.</param>
            /// <param name="Value">Boolean<br/>Logical value of the digital output.</param>
            /// <param name="ExecutionMode">#MC_ExecutionMode<br/>Enumerator to indicate the execution mode.</param>
            /// <param name="Done">Boolean<br/>Output value that indicates that the command has been executed successfully.</param>
            /// <param name="Busy">Boolean<br/>Flag that indicates that the command is being executed.</param>
            /// <param name="Error">Boolean<br/>Output that sets to true when an error has been detected.</param>
            /// <param name="ErrorID">String<br/>Returns the code of the detected error.</param>
            public void WriteDigitalOutput(int Index, ref int QueueIndex, int OutputNumber, bool Value, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy,
               ref bool Error, ref UInt16 ErrorID)
            {
                // The command and reply share one block of APISMemSize bytes at APIOffset; every
                // field is a 4-byte int written with BitConverter, so the layout assumes the other
                // side uses the same byte order.
                byte[] CmdCode;
                byte[] Data = new byte[4];
                // Allocated per call so the whole command block can be wiped before each request;
                // no field from a previous command survives into this one.
                byte[] Zeros = new byte[APISMemSize];

                // Done is cleared before any early return, so a caller that sees Error set never
                // also sees a stale Done from an earlier call.
                Done = false;

                // MemoryLock serialises callers in this process; hAPIMutex below serialises
                // against anything else mapping the same memory. Both are needed because the lock
                // alone does not cover other processes.
                lock (MemoryLock)
                {
                    // ErrorID 3 means the link check failed; the mutex is not taken yet, so this
                    // path must not release it.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
                    // ErrorID 4 is used both for a mutex wait that gives up after 1000 ms and for
                    // any exception inside the exchange, so a caller cannot tell those two cases
                    // apart by the code alone.
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }
                    try
                    {
                        //Clear the memory locations
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Zeroing first means any field this command does not write reads as 0 on
                        // the other side, which the reply flags also rely on: an untouched flag
                        // reads as false.
                        KSMSharedMem.Write(Zeros, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Command 162 selects the digital output write. The code sits at offset 0
                        // and the first argument starts at offset 8, so bytes 4 to 7 stay zero
                        // from the clear above.
                        CmdCode = BitConverter.GetBytes(162);
                        KSMSharedMem.Write(CmdCode, 0, CmdCode.Length);

                        // Request layout for 162: 8 Index, 12 QueueIndex, 16 OutputNumber, 20
                        // Value as 0 or 1, 24 ExecutionMode as int. Each field takes 4 bytes, so
                        // the last one ends at offset 28.
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(OutputNumber);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Value ? 1 : 0);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes((int)ExecutionMode);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        // The stream position is reset to the block start before signalling. The
                        // exchange itself never depends on the position because every access seeks
                        // first.
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Send the command
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // The ack wait is ten times longer than the mutex wait. ErrorID 10 reports
                        // that no acknowledgement came within 10000 ms; the reply fields are then
                        // left unread and the other outputs keep whatever they held.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // The reply overwrites the same block. Offset 12 held QueueIndex on the
                        // way in and holds the returned queue index now, which is why the
                        // parameter is passed by ref.
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        QueueIndex = BitConverter.ToInt32(Data, 0);

                        // Reply layout for 162: 28 Done, 32 Busy, 36 Error, 40 ErrorID. A flag is
                        // true only when its int is exactly 1, so any other nonzero value reads as
                        // false.
                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Done = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Busy = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 36, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Error = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 40, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        // The 32-bit code is truncated to 16 bits. For example, 65537 becomes 1.
                        ErrorID = (UInt16)BitConverter.ToInt32(Data, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Every exit after a successful WaitOne releases the mutex exactly once:
                        // here, after an ack timeout, or in the catch. A new return path must do
                        // the same, or the next caller in any process waits out its 1000 ms and
                        // gets ErrorID 4.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception during the exchange, including one thrown while reading
                        // the reply, ends up here. Outputs assigned before the throw keep their
                        // new values.
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Read the current position of the specified axis.
            /// </summary>
            /// <param name="Index">#AXIS_REF<br/>"Index" member of the corresponding axis structure.</param>
            /// <param name="Enable">Boolean<br/> Indicates if the corresponding FB block is being executed.</param>
            /// <param name="Valid">Boolean<br/>This variable becomes True when the Axis is at valid status.</param>
            /// <param name="Busy">Boolean<br/>FB is executing/evolving.</param>
            /// <param name="Error">Boolean<br/>Error flag.</param>
            /// <param name="ErrorID">#APPLICATION_ERROR_STATUS<br/>Value of the error code.</param>
            /// <param name="Position">Double<br/>Current position of the axis in position units.</param>
            public void ReadActualPosition(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref UInt16 ErrorID, ref double Position)
            {
                // The read commands share one layout: the code at 0, Index at 8 and Enable at 12
                // on the way in, then Valid 16, Busy 20, Error 24, ErrorID 28 and an 8-byte value
                // at 32 in the reply.
                byte[] CmdCode;
                byte[] Data = new byte[4];
                byte[] DataDouble = new byte[8];
                byte[] Zeros = new byte[APISMemSize];

                // Valid starts out false, so any failure path leaves it false even though Position
                // is not touched.
                Valid = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }
                    try
                    {
                        //Clear the memory locations
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Zeros, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Command 163 reads the actual position. Only the code and the two inputs
                        // differ from the velocity and torque reads.
                        CmdCode = BitConverter.GetBytes(163);
                        KSMSharedMem.Write(CmdCode, 0, CmdCode.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // Enable is sent as an int that is either 0 or 1.
                        Data = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Send the command
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // The reply starts at 16, the same offset where WriteDigitalOutput put
                        // OutputNumber in its request. Offsets are defined per command, not shared
                        // across commands.
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Valid = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Busy = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Error = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(Data, 0);

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        // This value is 8 bytes, so it uses its own buffer. Reading it into the
                        // 4-byte Data array would throw, and the catch would report ErrorID 4.
                        KSMSharedMem.Read(DataDouble, 0, 8);
                        Position = BitConverter.ToDouble(DataDouble, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
            /// <summary>
            /// Read the current speed of the specified axis.
            /// </summary>
            /// <param name="Index">#AXIS_REF<br/>"Index" member of the corresponding axis structure.</param>
            /// <param name="Enable">Boolean<br/> Indicates if the corresponding FB block is being executed.</param>
            /// <param name="Valid">Boolean<br/>This variable becomes True when the Axis is at valid status.</param>
            /// <param name="Busy">Boolean<br/>FB is executing/evolving.</param>
            /// <param name="Error">Boolean<br/>Error flag.</param>
            /// <param name="ErrorID">#APPLICATION_ERROR_STATUS<br/>Value of the error code.</param>
            /// <param name="Velocity">Double<br/>Current speed of the axis in position units per second (i.e. "mm/s", "inch/s" or "dec/s").</param>
            public void ReadActualVelocity(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref UInt16 ErrorID, ref double Velocity)
            {
                byte[] CmdCode;
                byte[] Data = new byte[4];
                byte[] DataDouble = new byte[8];
                byte[] Zeros = new byte[APISMemSize];

                Valid = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }
                    try
                    {
                        //Clear the memory locations
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Zeros, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Command 164 reads the actual velocity. Its layout matches the position
                        // read exactly, with the double at offset 32.
                        CmdCode = BitConverter.GetBytes(164);
                        KSMSharedMem.Write(CmdCode, 0, CmdCode.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Send the command
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Valid = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Busy = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Error = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(Data, 0);

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(DataDouble, 0, 8);
                        Velocity = BitConverter.ToDouble(DataDouble, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Read the current torque of the specified axis.
            /// </summary>
            /// <param name="Index">#AXIS_REF<br/>"Index" member of the corresponding axis structure.</param>
            /// <param name="Enable">Boolean<br/> Indicates if the corresponding FB block is being executed.</param>
            /// <param name="Valid">Boolean<br/>This variable becomes True when the Axis is at valid status.</param>
            /// <param name="Busy">Boolean<br/>FB is executing/evolving.</param>
            /// <param name="Error">Boolean<br/>Error flag.</param>
            /// <param name="ErrorID">#APPLICATION_ERROR_STATUS<br/>Value of the error code.</param>
            /// <param name="Torque">Double<br/>Current torque of the axis.</param>
            public void ReadActualTorque(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref UInt16 ErrorID, ref double Torque)
            {
                byte[] CmdCode;
                byte[] Data = new byte[4];
                byte[] DataDouble = new byte[8];
                byte[] Zeros = new byte[APISMemSize];

                Valid = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }
                    try
                    {
                        //Clear the memory locations
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Zeros, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Command 165 reads the actual torque. Its layout matches the position
                        // read, with the double at offset 32.
                        CmdCode = BitConverter.GetBytes(165);
                        KSMSharedMem.Write(CmdCode, 0, CmdCode.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Send the command
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Valid = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Busy = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Error = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(Data, 0);

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(DataDouble, 0, 8);
                        Torque = BitConverter.ToDouble(DataDouble, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Read all the status bits of an axis.
            /// </summary>
            /// <param name="Index">#AXIS_REF<br/>"Index" member of the corresponding axis structure.</param>
            /// <param name="Enable">Boolean<br/> Indicates if the corresponding FB block is being executed.</param>
            /// <param name="Valid">Boolean<br/>This variable becomes True when the Axis is at valid status.</param>
            /// <param name="Busy">Boolean<br/>FB is executing/evolving.</param>
            /// <param name="Error">Boolean<br/>Error flag.</param>
            /// <param name="ErrorID">#APPLICATION_ERROR_STATUS<br/>Value of the error code.</param>
            /// <param name="ErrorStop">Boolean<br/>Axis has an unacknowledged emergency error and it is in safety state.</param>
            /// <param name="Disabled">Boolean<br/>Axis is disabled.</param>
            /// <param name="Stopping">Boolean<br/>The axis is decelerating as a consequence of the execution of a stop command.</param>
            /// <param name="Homing">Boolean<br/>The axis is performing a homing procedure.</param>
            /// <param name="StandStill">Boolean<br/>The axis is not moving (Position and Velocity feedback values are constant).</param>
            /// <param name="DiscreteMotion">Boolean<br/>The axis is executing a discrete motion command (move_position).</param>
            /// <param name="ContinuousMotion">Boolean<br/>The axis is executing a continuous motion command (move_velocity) and does not meet the conditions for synchronized motion.</param>
            /// <param name="SynchronizedMotion">Boolean<br/>The axis is synchronized with another axis
            /// via a master virtual axis or with a real master axis of the system (via cam or gear profile) .</param>
            public void ReadStatus(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref UInt16 ErrorID,
                    ref bool ErrorStop, ref bool Disabled, ref bool Stopping, ref bool Homing, ref bool StandStill,
                    ref bool DiscreteMotion, ref bool ContinuousMotion, ref bool SynchronizedMotion)
            {
                // This is the only read without a double, so it needs just the 4-byte buffer.
                byte[] CmdCode;
                byte[] Data = new byte[4];
                byte[] Zeros = new byte[APISMemSize];

                Valid = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
                    if (hAPIMutex.WaitOne(1000) == false)
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }
                    try
                    {
                        //Clear the memory locations
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Zeros, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Command 166 reads the status bits. Its reply carries eight extra int
                        // flags after ErrorID.
                        CmdCode = BitConverter.GetBytes(166);
                        KSMSharedMem.Write(CmdCode, 0, CmdCode.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Send the command
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Valid = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Busy = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Error = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(Data, 0);

                        // Status flags run from 32 to 60 in 4-byte steps: ErrorStop, Disabled,
                        // Stopping, Homing, StandStill, DiscreteMotion, ContinuousMotion,
                        // SynchronizedMotion. The last one ends at offset 64, so APISMemSize must
                        // be at least 64 for this reply.
                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        ErrorStop = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 36, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Disabled = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 40, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Stopping = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 44, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        Homing = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 48, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        StandStill = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 52, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        DiscreteMotion = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 56, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        ContinuousMotion = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 60, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        SynchronizedMotion = BitConverter.ToInt32(Data, 0) == 1;

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // When this path is taken, status flags that were never assigned keep the
                        // values the caller passed in, so they mean nothing unless Error is false.
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
        }
    }
}
