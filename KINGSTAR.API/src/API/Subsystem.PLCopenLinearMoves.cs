/*
 * Sends PLCopen group commands (read status, read error, reset, linear absolute move) to another
 * process through a shared memory block, and copies the answers back into ref parameters. Each
 * call takes MemoryLock, checks the link, then waits up to 1000 ms for hAPIMutex. It zeroes the
 * APISMemSize bytes at APIOffset, writes a command number at offset 0 and the inputs at fixed byte
 * offsets, then signals hAPICmdEvt. It waits up to 10000 ms for hAPIAckEvt and reads the outputs
 * from later offsets in the same block. Failures set Error and ErrorID: 3 when the link check
 * fails, 4 when the mutex wait times out or an exception occurs, and 10 when no acknowledgement
 * arrives.
 */
using System;
using System.Text;
using System.IO;
using RennoLix.RTX64;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{	
    public partial class Subsystem : IApiSubsystem{
#region PLCopen

        public partial class PLCopen : IPLCopen{
            /// <summary>
            /// Sends command 183 with Index at offset 8 and Enable at 12, and reads ten 4-byte
            /// outputs from offsets 16 to 52. On any early return, only Valid, Error and ErrorID
            /// are set, and the other ref outputs keep the caller's values.
            /// </summary>
            public void GroupReadStatus(int Index, bool Enable, ref bool Valid, ref bool Busy,
                ref bool Error, ref UInt16 ErrorID, ref bool GroupMoving, ref bool GroupHoming,
                ref bool GroupErrorStop, ref bool GroupStandby, ref bool GroupStopping, ref bool GroupDisabled) {
	            // Valid is cleared before any check, so every failure path reports Valid as false.
	            Valid = false;
	            // MemoryLock serialises callers in this process, and hAPIMutex below guards the
	            // shared block across processes. Both are held for the whole exchange, because
	            // every call moves the same stream position and reuses the same block.
	            lock(MemoryLock){
                    if(!CheckLinkStatus()){
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
	                if(!hAPIMutex.WaitOne(1000)){
                        Error = true;
		                ErrorID = 4;
		                return;
	                }			
	                try	{
		                // The command number fills bytes 0 to 3, and bytes 4 to 7 stay zero from
		                // the clearing write below.
		                byte[] CmdID = BitConverter.GetBytes(183);
		                byte[] Val32 = new byte[4];
	                    // Writing a zeroed buffer over the whole area first means that no input or
	                    // output field left by an earlier command survives into this one.
	                    byte[] TmpArray = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(TmpArray, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdID, 0, CmdID.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);

                        // Rewinds the stream to the start of the block before signalling, as every
                        // method here does.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
		                // The acknowledgement event is reset before the command event is set, so
		                // an acknowledgement left over from an earlier exchange cannot satisfy the
		                // wait below.
		                hAPIAckEvt.Reset();
		                hAPICmdEvt.Set();					
		                // There is no finally block, so the mutex has to be released by hand on
		                // this path before returning.
		                if(!hAPIAckEvt.WaitOne(10000)){
                            Error = true;
                            ErrorID = 10;
			                hAPIMutex.ReleaseMutex();
			                return;
		                }
                        // Outputs follow the two inputs. Each one is a 4-byte int, and a flag is
                        // true only when the value equals exactly 1, so a stored 2 reads as false.
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Valid = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Busy = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Error = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                // The 32-bit value is narrowed to UInt16, keeping the low 16 bits, so
		                // 65537 becomes 1.
		                ErrorID = (ushort)BitConverter.ToInt32(Val32, 0);
                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                GroupMoving = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                GroupHoming = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                GroupErrorStop = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                GroupStandby = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 48, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                GroupStopping = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 52, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                GroupDisabled = (BitConverter.ToInt32(Val32, 0)==1);
                        // Rewinds to the block start and releases the mutex only after every
                        // output has been read, so the other side cannot overwrite the block
                        // mid-read.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
		                hAPIMutex.ReleaseMutex();
	                }
	                catch{
                        // A stream exception gives the same ErrorID 4 as a mutex timeout, so the
                        // two cases cannot be told apart from the outputs.
                        Error = true;
		                ErrorID = 4;
		                hAPIMutex.ReleaseMutex();
	                }
                }
            }

            /// <summary>
            /// Uses the same exchange as GroupReadStatus but with command 184. The input layout is
            /// the same, and the outputs are the four common results at 16 to 28 plus GroupErrorID
            /// at 32.
            /// </summary>
            public void GroupReadError(int Index, bool Enable, ref bool Valid, ref bool Busy, 
                ref bool Error, ref UInt16 ErrorID, ref UInt16 GroupErrorID) {
	            Valid = false;
	            lock(MemoryLock){
                    if(!CheckLinkStatus()){
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
	                if(!hAPIMutex.WaitOne(1000)){
                        Error = true;
		                ErrorID = 4;
		                return;
	                }			
	                try{
		                // Only the command number and the last output differ from GroupReadStatus.
		                // The offsets 8 to 28 are shared.
		                byte[] CmdID = BitConverter.GetBytes(184);
		                byte[] Val32 = new byte[4];
	                    byte[] TmpArray = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(TmpArray, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdID, 0, CmdID.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes(Enable?1:0);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
		                hAPIAckEvt.Reset();
		                hAPICmdEvt.Set();					
		                if(!hAPIAckEvt.WaitOne(10000)){
                            Error = true;
                            ErrorID = 10;
			                hAPIMutex.ReleaseMutex();
			                return;
		                }
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Valid = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Busy = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Error = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                ErrorID = (ushort)BitConverter.ToInt32(Val32, 0);
                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                // Narrowed to UInt16 in the same way as ErrorID.
		                GroupErrorID = (ushort)BitConverter.ToInt32(Val32, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
		                hAPIMutex.ReleaseMutex();
	                }
	                catch{
                        Error = true;
		                ErrorID = 4;
		                hAPIMutex.ReleaseMutex();
	                }
                }
            }		

            /// <summary>
            /// Sends command 185 with only Index as input. With no Enable field, the outputs move
            /// up by four bytes, starting with Done at 12.
            /// </summary>
            public void GroupReset(int Index, ref bool Done, ref bool Busy, ref bool Error, ref UInt16 ErrorID) {
	            // Done is cleared up front, so a failed call never reports completion.
	            Done = false;
	            lock(MemoryLock){
                    if(!CheckLinkStatus()){
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
	                if(!hAPIMutex.WaitOne(1000)){
                        Error = true;
		                ErrorID = 4;
		                return;
	                }
	                try	{
		                byte[] CmdID = BitConverter.GetBytes(185);
		                byte[] Val32 = new byte[4];
	                    byte[] TmpArray = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(TmpArray, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdID, 0, CmdID.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
		                hAPIAckEvt.Reset();
		                hAPICmdEvt.Set();					
		                if(!hAPIAckEvt.WaitOne(10000)){
                            Error = true;
                            ErrorID = 10;
			                hAPIMutex.ReleaseMutex();
			                return;
		                }
                        // Offset 12 holds Enable in the two read methods above but Done here. The
                        // layout depends on the command number, so offsets cannot be copied
                        // between methods.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Done = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Busy = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Error = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                ErrorID = (ushort)BitConverter.ToInt32(Val32, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
		                hAPIMutex.ReleaseMutex();
	                }
	                catch{
                        Error = true;
		                ErrorID = 4;
		                hAPIMutex.ReleaseMutex();
	                }
                }
            }

            /// <summary>
            /// Forwards to MoveLinearAbsoluteEx with ContinuousUpdate false. All other arguments
            /// and ref outputs pass through unchanged, including QueueIndex.
            /// </summary>
            public void MoveLinearAbsolute(int Index, ref int QueueIndex, int Length, 
	            double [] Position, double Velocity, double Acceleration, double Deceleration,
	            double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, 
                double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, 
                ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID){
            
                MoveLinearAbsoluteEx(Index, ref QueueIndex,false, Length, Position, Velocity, Acceleration, Deceleration,
			        Jerk, CoordSystem, BufferMode, TransitionMode, TransitionParameter, ref Done, ref Busy, ref Active, ref CommandAborted,
			        ref Error, ref ErrorID);
            }			

            /// <summary>
            /// Forwards to MoveLinearRelativeEx with ContinuousUpdate false, passing Distance in
            /// the position argument slot.
            /// </summary>
            public void MoveLinearRelative(int Index, ref int QueueIndex, int Length, double [] Distance, double Velocity,
	            double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem,
	            MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, 
	            double [] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, 
                ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID){

                MoveLinearRelativeEx(Index, ref QueueIndex, false, Length, Distance, Velocity, Acceleration, Deceleration,
			        Jerk, CoordSystem, BufferMode, TransitionMode, TransitionParameter, ref Done, ref Busy, ref Active, ref CommandAborted,
			        ref Error, ref ErrorID);
            }

            /// <summary>
            /// Sends command 186. The inputs are Index at 8, QueueIndex at 12, ContinuousUpdate at
            /// 16 and Length at 20, followed by the position doubles from 24, the motion limits as
            /// doubles at 536 to 560, the three enums as ints at 568 to 576, and one transition
            /// double at 580. The outputs are QueueIndex, read back from 12, and six ints at 588 to
            /// 608.
            /// </summary>
            public void MoveLinearAbsoluteEx(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, 
	            double [] Position, double Velocity, double Acceleration, double Deceleration,
	            double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, 
                double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, 
                ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID){

	            Done = false;
	            lock(MemoryLock){
                    if(!CheckLinkStatus()){
                        Error = true;
                        ErrorID = 3;
                        return;
                    }
	                if(!hAPIMutex.WaitOne(1000)){
                        Error = true;
		                ErrorID = 4;
		                return;
	                }			
	                try	{
		                byte[] CmdID = BitConverter.GetBytes(186);
		                byte[] Val32 = new byte[4];
                        // Val64 carries the double fields, which take eight bytes each in the
                        // block.
                        byte[] Val64 = new byte[8];
	                    byte[] TmpArray = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(TmpArray, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdID, 0, CmdID.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes(ContinuousUpdate?1:0);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        // Length is written as given, even when Position holds fewer elements than
                        // that.
                        Val32 = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
		                // At most min(Length, Position.Length) positions are written. For example,
		                // with Length 3 and a 2-element array, slots 24 and 32 are written, slot
		                // 40 stays zero from the clearing write, and the Length field still says
		                // 3. A null Position throws here and ends in the catch with ErrorID 4.
		                for(int i=0; i<Length && i<Position.Length; i++) {
                            // Position i goes to APIOffset + 24 + 8*i, so i = 2 lands at 40.
                            // Between 24 and 536 there is room for 64 doubles.
                            KSMSharedMem.Seek(APIOffset + 24 + (int)(i*sizeof(double)), SeekOrigin.Begin);
			                Val64 = BitConverter.GetBytes(Position[i]);
                            KSMSharedMem.Write(Val64, 0, Val64.Length);
		                }
                        // The motion limits start at 536, which is a fixed offset that does not
                        // depend on Length.
                        KSMSharedMem.Seek(APIOffset + 536, SeekOrigin.Begin);
                        Val64 = BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(Val64, 0, Val64.Length);
                        KSMSharedMem.Seek(APIOffset + 544, SeekOrigin.Begin);
                        Val64 = BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(Val64, 0, Val64.Length);
                        KSMSharedMem.Seek(APIOffset + 552, SeekOrigin.Begin);
                        Val64 = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(Val64, 0, Val64.Length);
                        KSMSharedMem.Seek(APIOffset + 560, SeekOrigin.Begin);
                        Val64 = BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(Val64, 0, Val64.Length);
                        KSMSharedMem.Seek(APIOffset + 568, SeekOrigin.Begin);
                        // The enums are sent as their int values, four bytes each.
                        Val32 = BitConverter.GetBytes((int)CoordSystem);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
                        KSMSharedMem.Seek(APIOffset + 572, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes((int)BufferMode);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
                        KSMSharedMem.Seek(APIOffset + 576, SeekOrigin.Begin);
                        Val32 = BitConverter.GetBytes((int)TransitionMode);
                        KSMSharedMem.Write(Val32, 0, Val32.Length);
                        KSMSharedMem.Seek(APIOffset + 580, SeekOrigin.Begin);
                        // Only element 0 of TransitionParameter is sent. An empty array throws
                        // here and is reported as ErrorID 4.
                        if (TransitionParameter != null) {
			                Val64 = BitConverter.GetBytes(TransitionParameter[0]);
		                }
		                else {
			                // GetBytes(0) takes an int and yields four zero bytes. The other four
			                // bytes of the double at 580 are already zero from the clearing write,
			                // so the field reads as 0.0.
			                Val64 = BitConverter.GetBytes(0);
                        }
                        KSMSharedMem.Write(Val64, 0, Val64.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
		                hAPIAckEvt.Reset();
		                hAPICmdEvt.Set();					
		                if(!hAPIAckEvt.WaitOne(10000)){
                            Error = true;
                            ErrorID = 10;
			                hAPIMutex.ReleaseMutex();
			                return;
		                }
                        // QueueIndex is read back from the slot it was sent in. The caller
                        // receives whatever value the block holds there after the acknowledgement.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                QueueIndex = BitConverter.ToInt32(Val32, 0);
                        // Done starts at 588, right after the 8-byte transition parameter at 580.
                        // The following flags are spaced four bytes apart up to ErrorID at 608.
                        KSMSharedMem.Seek(APIOffset + 588, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Done = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 592, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Busy = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 596, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Active = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 600, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                CommandAborted = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 604, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                Error = (BitConverter.ToInt32(Val32, 0)==1);
                        KSMSharedMem.Seek(APIOffset + 608, SeekOrigin.Begin);
		                KSMSharedMem.Read(Val32, 0, 4);
		                // Narrowed to UInt16 as in the other methods.
		                ErrorID = (ushort)BitConverter.ToInt32(Val32, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
		                hAPIMutex.ReleaseMutex();
	                }
	                catch{
                        // A stream or indexing exception anywhere in the try block ends here. The
                        // ref outputs that were already assigned before the throw keep their new
                        // values.
                        Error = true;
		                ErrorID = 4;
		                hAPIMutex.ReleaseMutex();
	                }
                }
            }

            #endregion 

        }
    }
}
