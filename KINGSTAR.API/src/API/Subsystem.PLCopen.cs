/*
 * Sends motion commands to another party through a shared memory stream and collects its reply, in
 * a fixed handshake that each method repeats. A call takes MemoryLock, checks the link, and waits
 * up to one second for hAPIMutex. It then zeroes APISMemSize bytes at APIOffset and writes a
 * command number at offset 0, with parameters at fixed byte offsets after it. It resets
 * hAPIAckEvt, sets hAPICmdEvt, waits up to ten seconds for the acknowledgement, and reads status
 * words back from the same block. All three methods share the KSMSharedMem stream position and the
 * block at APIOffset, so their calls must never interleave. That is why the lock and the mutex
 * wrap every access to the block.
 */
using System;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class PLCopen : IPLCopen
        {
			/// <summary>
			/// Builds a helical move request under command number 255 and returns the results
			/// through its ref parameters. The block layout is as follows. Offset 0 holds the
			/// command, 8 the index, 12 the queue index, 16 the continuous flag, 20 the circle mode
			/// and 24 the length. Auxiliary doubles start at 28 and end-point doubles at 540. Path
			/// choice is at 1052, six doubles run from 1056 to 1103, three ints from 1104 to 1115,
			/// and the transition double is at 1116. Status words are read back from 1124 to 1147.
			/// Error is not cleared on entry, so it keeps its prior value unless a path below
			/// assigns it.
			/// </summary>
			public void MoveHelicalRelative(int Index,ref int QueueIndex,bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter,  ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
			{
                // Done is cleared first, so every early return below reports false. Only a
                // successful read at offset 1124 can set it true.
                Done = false;
                // The in-process lock serializes threads of this process before they reach the
                // mutex. The stream seek position is also shared state, so two threads writing at
                // once would corrupt each other's offsets.
                lock (Subsystem.MemoryLock)
                {
                    // The link is checked before the mutex is taken. This return therefore has
                    // nothing to release, and it reports ErrorID 3.
                    if (Subsystem.CheckLinkStatus() == false)
                    {
                        Error = true;
                        ErrorID = 3;  

                        return;
                    }


                    // Waits at most 1000 ms for the mutex. On timeout the method returns with
                    // ErrorID 4 and does not touch the shared block.
                    if (!Subsystem.hAPIMutex.WaitOne((int)1000))
                    {
                        Error = true;
                        ErrorID = 4;

                        return;
                    }


                    try
                    {
                        byte[] IntBytes;
                        byte[] LongBytes;
                        byte[] pBytes;

                        // A fresh array is all zeros. Writing it over the whole block means any
                        // field not written below reads as 0 on the other side. Examples are the
                        // unused array slots past Length, the transition parameter when none is
                        // given, and offset 4.
                        pBytes = new byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(pBytes, 0, Subsystem.APISMemSize);

                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);
                        // The command word occupies the first 4 bytes at offset 0. Bytes 4 to 7
                        // stay zero from the clear above.
                        IntBytes = BitConverter.GetBytes((int)255); // API macro no as defined in Common.c 
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+8), System.IO.SeekOrigin.Begin); // Axis index or path index
                        IntBytes = BitConverter.GetBytes((int)Index);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+12), System.IO.SeekOrigin.Begin); // Queue index
                        IntBytes = BitConverter.GetBytes((int)QueueIndex);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+16), System.IO.SeekOrigin.Begin); // Continuous updates
                        // The bool is sent as a 4-byte int: 1 for true, 0 for false.
                        if (ContinuousUpdate == true)
                            IntBytes = BitConverter.GetBytes((int)1);
                        else
                            IntBytes = BitConverter.GetBytes((int)0);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+20), System.IO.SeekOrigin.Begin); // Circle mode
                        IntBytes = BitConverter.GetBytes((int)CircMode);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        // Length is sent as given, even when the arrays hold fewer values. The
                        // loops below write only as many values as both Length and the array
                        // allow.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+24), System.IO.SeekOrigin.Begin); // Length
                        IntBytes = BitConverter.GetBytes((int)Length);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);


                        // Writes min(Length, AuxPoint.Length) doubles, each 8 bytes apart,
                        // starting at 7 * 4 = 28. For example, loop 0 goes to 28 and loop 1 to 36.
                        // The 512 bytes from 28 up to 540 hold 64 doubles. A null AuxPoint throws
                        // here and lands in the catch below with ErrorID 4.
                        for (int loop = 0; ((loop < Length) && (loop < AuxPoint.Length)); loop++) 
                        {
                            Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset + ((7 + (loop * 2)) * sizeof(int))), System.IO.SeekOrigin.Begin); // Auxiliary Points
                            LongBytes = BitConverter.GetBytes((double)AuxPoint[loop]);
                            Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);
                        }

                        for (int loop = 0; ((loop < Length) && (loop < EndPoint.Length)); loop++) 
                        {
                            // End points start at 135 * 4 = 540 with the same 8-byte stride. For
                            // example, loop 2 goes to 540 + 16 = 556. The region up to path choice
                            // at 1052 again holds 64 doubles.
                            Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset + ((135 + (loop * 2)) * sizeof(int))), System.IO.SeekOrigin.Begin); // End Points
                            LongBytes = BitConverter.GetBytes((double)EndPoint[loop]);
                            Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);
                        }

                        // Path choice sits right after the end-point region: 540 + 64 * 8 = 1052.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1052), System.IO.SeekOrigin.Begin); // Path choice
                        IntBytes = BitConverter.GetBytes((int)PathChoice);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        // Depth, pitch, velocity, acceleration, deceleration and jerk follow as
                        // consecutive 8-byte doubles at 1056, 1064, 1072, 1080, 1088 and 1096.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1056), System.IO.SeekOrigin.Begin); // Depth
                        LongBytes = BitConverter.GetBytes((double)Depth);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1064), System.IO.SeekOrigin.Begin); // Pitch
                        LongBytes = BitConverter.GetBytes((double)Pitch);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1072), System.IO.SeekOrigin.Begin); // Velocity
                        LongBytes = BitConverter.GetBytes((double)Velocity);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1080), System.IO.SeekOrigin.Begin); // Acceleration
                        LongBytes = BitConverter.GetBytes((double)Acceleration);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1088), System.IO.SeekOrigin.Begin); // Deceleration
                        LongBytes = BitConverter.GetBytes((double)Deceleration);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1096), System.IO.SeekOrigin.Begin); // Jerk
                        LongBytes = BitConverter.GetBytes((double)Jerk);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        // The three enum fields are written as 4-byte ints at 1104, 1108 and 1112,
                        // ending just before the transition parameter.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1104), System.IO.SeekOrigin.Begin); // Coordinate system
                        IntBytes = BitConverter.GetBytes((int)CoordSystem);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1108), System.IO.SeekOrigin.Begin); // Buffer mode
                        IntBytes = BitConverter.GetBytes((int)BufferMode);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1112), System.IO.SeekOrigin.Begin); // Transition Mode
                        IntBytes = BitConverter.GetBytes((int)TransitionMode);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        // Only the first element of TransitionParameter is sent, to offset 1116. A
                        // null or empty array leaves those 8 bytes zero from the clear.
                        if ((TransitionParameter != null) && (TransitionParameter.Length > 0))
                        {
                            Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1116), System.IO.SeekOrigin.Begin); // Transition parameter
                            LongBytes = BitConverter.GetBytes((double)TransitionParameter[0]);
                            Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);
                        }

                        // Ready to call the extension
                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);

                        // The acknowledgement event is reset before the command event is set. This
                        // stops a signal left over from an earlier exchange from ending the wait
                        // at once, before the other side has processed this request.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        // Waits up to 10000 ms for the acknowledgement. On timeout it sets ErrorID
                        // 10, releases the mutex and returns without reading any output, so
                        // QueueIndex and the status flags keep their previous values.
                        if (!Subsystem.hAPIAckEvt.WaitOne((int)10000))
                        {
                            Error = true;
                            ErrorID = 10;

                            Subsystem.hAPIMutex.ReleaseMutex();

                            return;
                        }


                        // The queue index is read back from the same offset it was written to. The
                        // caller's ref value therefore reflects whatever the other side left
                        // there, which can differ from the value sent.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+12), System.IO.SeekOrigin.Begin); // Queue index
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        QueueIndex = BitConverter.ToInt32(pBytes, 0);

                        // Each status word is a 4-byte int. Only the exact value 1 maps to true;
                        // 0, 2 or any other value gives false.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1124), System.IO.SeekOrigin.Begin); // Done
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Done = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1128), System.IO.SeekOrigin.Begin); // Busy
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Busy = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1132), System.IO.SeekOrigin.Begin); // Active
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Active = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1136), System.IO.SeekOrigin.Begin); // Command aborted
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1140), System.IO.SeekOrigin.Begin); // Error
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Error = (BitConverter.ToInt32(pBytes, 0) == 1);

                        // ErrorID is read as a 4-byte int and then cast to ushort. Only the low 16
                        // bits survive, so 65537 would come out as 1.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1144), System.IO.SeekOrigin.Begin); // Error code
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        ErrorID = (ushort)BitConverter.ToInt32(pBytes, 0);

                        // Leaves the stream positioned at the start of the block, as it was before
                        // the request was written.
                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);

                        // The mutex is released on every path that acquired it: the ack timeout,
                        // this normal return and the catch. It is never released on the two
                        // returns above the try.
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception inside the try lands here, for example a null AuxPoint or
                        // EndPoint, or a failed stream read or write. It is reported with ErrorID
                        // 4, the same code as a mutex timeout. Output fields already read before
                        // the failure keep those values.
                        Error = true;
                        ErrorID = 4;
					    
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
			}


			/// <summary>
			/// Same request layout, handshake and read-back as MoveHelicalRelative, sent under
			/// command number 256. Only the command word differs, so a change to either method's
			/// offsets must be mirrored in the other to keep them consistent.
			/// </summary>
			public void MoveHelicalAdditive(int Index,ref int QueueIndex,bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter,  ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
			{
                // Done starts false so the early returns for link, mutex and exception cases
                // report it as not done.
                Done = false;
                lock (Subsystem.MemoryLock)
                {
                    // The link failure returns ErrorID 3 before the mutex is taken, so no release
                    // is needed.
                    if (Subsystem.CheckLinkStatus() == false)
                    {
                        Error = true;
                        ErrorID = 3;  

                        return;
                    }


                    // On a 1000 ms mutex timeout it reports ErrorID 4 without touching the block.
                    if (!Subsystem.hAPIMutex.WaitOne((int)1000))
                    {
                        Error = true;
                        ErrorID = 4;

                        return;
                    }


                    try
                    {
                        byte[] IntBytes;
                        byte[] LongBytes;
                        byte[] pBytes;

                        // Zeroing the whole block means unwritten fields and the array slots
                        // beyond the written count are sent as 0.
                        pBytes = new byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(pBytes, 0, Subsystem.APISMemSize);

                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);
                        // Only this command word distinguishes the request from the one built by
                        // MoveHelicalRelative.
                        IntBytes = BitConverter.GetBytes((int)256); // API macro no as defined in Common.c 
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+8), System.IO.SeekOrigin.Begin); // Axis index or path index
                        IntBytes = BitConverter.GetBytes((int)Index);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+12), System.IO.SeekOrigin.Begin); // Queue index
                        IntBytes = BitConverter.GetBytes((int)QueueIndex);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+16), System.IO.SeekOrigin.Begin); // Continuous updates
                        if (ContinuousUpdate == true)
                            IntBytes = BitConverter.GetBytes((int)1);
                        else
                            IntBytes = BitConverter.GetBytes((int)0);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+20), System.IO.SeekOrigin.Begin); // Circle mode
                        IntBytes = BitConverter.GetBytes((int)CircMode);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+24), System.IO.SeekOrigin.Begin); // Length
                        IntBytes = BitConverter.GetBytes((int)Length);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);


                        // Aux doubles go to 28 + 8 * loop and stop at the shorter of Length and
                        // AuxPoint.Length. A null array throws into the catch with ErrorID 4.
                        for (int loop = 0; ((loop < Length) && (loop < AuxPoint.Length)); loop++) 
                        {
                            Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset + ((7 + (loop * 2)) * sizeof(int))), System.IO.SeekOrigin.Begin); // Auxiliary Points
                            LongBytes = BitConverter.GetBytes((double)AuxPoint[loop]);
                            Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);
                        }

                        // End-point doubles go to 540 + 8 * loop under the same bound.
                        for (int loop = 0; ((loop < Length) && (loop < EndPoint.Length)); loop++) 
                        {
                            Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset + ((135 + (loop * 2)) * sizeof(int))), System.IO.SeekOrigin.Begin); // End Points
                            LongBytes = BitConverter.GetBytes((double)EndPoint[loop]);
                            Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);
                        }

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1052), System.IO.SeekOrigin.Begin); // Path choice
                        IntBytes = BitConverter.GetBytes((int)PathChoice);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1056), System.IO.SeekOrigin.Begin); // Depth
                        LongBytes = BitConverter.GetBytes((double)Depth);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1064), System.IO.SeekOrigin.Begin); // Pitch
                        LongBytes = BitConverter.GetBytes((double)Pitch);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1072), System.IO.SeekOrigin.Begin); // Velocity
                        LongBytes = BitConverter.GetBytes((double)Velocity);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1080), System.IO.SeekOrigin.Begin); // Acceleration
                        LongBytes = BitConverter.GetBytes((double)Acceleration);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1088), System.IO.SeekOrigin.Begin); // Deceleration
                        LongBytes = BitConverter.GetBytes((double)Deceleration);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1096), System.IO.SeekOrigin.Begin); // Jerk
                        LongBytes = BitConverter.GetBytes((double)Jerk);
                        Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1104), System.IO.SeekOrigin.Begin); // Coordinate system
                        IntBytes = BitConverter.GetBytes((int)CoordSystem);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1108), System.IO.SeekOrigin.Begin); // Buffer mode
                        IntBytes = BitConverter.GetBytes((int)BufferMode);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1112), System.IO.SeekOrigin.Begin); // Transition Mode
                        IntBytes = BitConverter.GetBytes((int)TransitionMode);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        // Only TransitionParameter[0] is sent; null or empty leaves offset 1116
                        // zero.
                        if ((TransitionParameter != null) && (TransitionParameter.Length > 0))
                        {
                            Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1116), System.IO.SeekOrigin.Begin); // Transition parameter
                            LongBytes = BitConverter.GetBytes((double)TransitionParameter[0]);
                            Subsystem.KSMSharedMem.Write(LongBytes, 0, LongBytes.Length);
                        }

                        // Ready to call the extension
                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);

                        // Reset then Set, so only an acknowledgement raised after this request can
                        // satisfy the wait.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        // After 10000 ms without acknowledgement it reports ErrorID 10, releases
                        // the mutex and skips the read-back.
                        if (!Subsystem.hAPIAckEvt.WaitOne((int)10000))
                        {
                            Error = true;
                            ErrorID = 10;

                            Subsystem.hAPIMutex.ReleaseMutex();

                            return;
                        }


                        // QueueIndex is overwritten with the value found at offset 12 after the
                        // other side has handled the request.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+12), System.IO.SeekOrigin.Begin); // Queue index
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        QueueIndex = BitConverter.ToInt32(pBytes, 0);

                        // The five flags at 1124 to 1140 are true only when their int equals 1.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1124), System.IO.SeekOrigin.Begin); // Done
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Done = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1128), System.IO.SeekOrigin.Begin); // Busy
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Busy = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1132), System.IO.SeekOrigin.Begin); // Active
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Active = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1136), System.IO.SeekOrigin.Begin); // Command aborted
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1140), System.IO.SeekOrigin.Begin); // Error
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Error = (BitConverter.ToInt32(pBytes, 0) == 1);

                        // The int at 1144 is truncated to its low 16 bits by the ushort cast.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+1144), System.IO.SeekOrigin.Begin); // Error code
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        ErrorID = (ushort)BitConverter.ToInt32(pBytes, 0);

                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);

                        // The mutex is released before returning; the ack-timeout and catch paths
                        // release it too.
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Exceptions from null arrays or stream access are all reported as ErrorID
                        // 4.
                        Error = true;
                        ErrorID = 4;
					    
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
			}

			/// <summary>
			/// Sends command 206 with an index and a queue index, then reads three results. This
			/// block uses a shorter layout than the move commands. After acknowledgement, Done,
			/// Error and the error code are read from offsets 16, 20 and 24, right after the two
			/// inputs. QueueIndex is passed by value here and is not read back.
			/// </summary>
			public void GroupAbortCommand(int Index, int QueueIndex, ref bool Done,  ref bool Error, ref ushort ErrorID)
			{
                // Done starts false so every early return reports not done.
                Done = false;
                lock (Subsystem.MemoryLock)
                {
                    // The link check returns ErrorID 3 before the mutex is involved.
                    if (Subsystem.CheckLinkStatus() == false)
                    {
                        Error = true;
                        ErrorID = 3;  

                        return;
                    }


                    // On a 1000 ms mutex timeout it reports ErrorID 4 and leaves the block
                    // untouched.
                    if (!Subsystem.hAPIMutex.WaitOne((int)1000))
                    {
                        Error = true;
                        ErrorID = 4;

                        return;
                    }


                    try
                    {
                        byte[] IntBytes;
                        byte[] pBytes;

                        // Clearing the block leaves offsets 16 to 27 zero. If the other side
                        // writes nothing there, the read-back yields Done false, Error false and
                        // ErrorID 0.
                        pBytes = new byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(pBytes, 0, Subsystem.APISMemSize);

                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);
                        IntBytes = BitConverter.GetBytes((int)206); // API macro no as defined in Common.c 
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+8), System.IO.SeekOrigin.Begin); // Path index
                        IntBytes = BitConverter.GetBytes((int)Index);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+12), System.IO.SeekOrigin.Begin); // Queue index
                        IntBytes = BitConverter.GetBytes((int)QueueIndex);
                        Subsystem.KSMSharedMem.Write(IntBytes, 0, IntBytes.Length);

                        // Ready to call the extension
                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);

                        // Reset before Set, so a stale acknowledgement cannot end the wait early.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        // After 10000 ms with no acknowledgement it sets ErrorID 10, releases the
                        // mutex and returns without reading results.
                        if (!Subsystem.hAPIAckEvt.WaitOne((int)10000))
                        {
                            Error = true;
                            ErrorID = 10;

                            Subsystem.hAPIMutex.ReleaseMutex();

                            return;
                        }


                        // In this command the results follow directly after the two inputs. A
                        // status int equal to 1 gives true; any other value gives false.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+16), System.IO.SeekOrigin.Begin); // Done
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Done = (BitConverter.ToInt32(pBytes, 0) == 1);

                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+20), System.IO.SeekOrigin.Begin); // Error
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        Error = (BitConverter.ToInt32(pBytes, 0) == 1);

                        // The error code is cast from a 4-byte int to ushort, keeping only its low
                        // 16 bits.
                        Subsystem.KSMSharedMem.Seek((long)(Subsystem.APIOffset+24), System.IO.SeekOrigin.Begin); // Error code
                        pBytes = new byte[4];
                        Subsystem.KSMSharedMem.Read(pBytes, 0, 4);
                        ErrorID = (ushort)BitConverter.ToInt32(pBytes, 0);

                        // Rewinds to the block start before releasing the mutex.
                        Subsystem.KSMSharedMem.Seek((long)Subsystem.APIOffset, System.IO.SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception in the exchange is reported as ErrorID 4, and the mutex is
                        // released because it was acquired before the try.
                        Error = true;
                        ErrorID = 4;
					    
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
			}
        }
	}

}
