/*
 * Group commands are sent to another process through a shared memory region (KSMSharedMem,
 * starting at APIOffset) and a pair of events. Every method here follows the same exchange. It
 * clears the region, writes a 4-byte command code at offset 0 and input arguments from offset 8
 * on, signals hAPICmdEvt, waits for hAPIAckEvt, and then reads its outputs back from fixed offsets
 * in the same region. MemoryLock serializes callers inside this process, and hAPIMutex guards the
 * region for the whole exchange. Early failures report ErrorID 3 when the link check fails, 4 on a
 * mutex timeout or an exception, and 10 when no acknowledgement arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.MemoryMappedFiles;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
	public partial class Subsystem : IApiSubsystem
	{
		public partial class PLCopen : IPLCopen
        {
            /// <summary>
            /// Sends command 173 with only the group index at offset 8, then reads four 4-byte
            /// outputs at offsets 12, 16, 20 and 24.
            /// </summary>
            public void UngroupAllAxes(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
            {
            
                // Done is cleared before any check, so every early return leaves it false; Busy is
                // left as the caller passed it on those paths.
                Done = false;

                lock (MemoryLock)
                {

                    // The link check runs before the mutex is taken, so this return has nothing to
                    // release.
                    if (!CheckLinkStatus())
                    {

                        Error = true;
                        ErrorID = 3;

                        return;
                    }

                    // Waits at most 1000 ms for the cross-process mutex; on timeout it returns
                    // with ErrorID 4 and no memory has been touched.
                    if (!hAPIMutex.WaitOne(1000))
                    {

                        Error = true;
                        ErrorID = 4;

                        return;
                    }
                
                    try
                    {

                        byte[] byCmd = BitConverter.GetBytes(173);
                        byte[] byArg = new byte[4];
                        byte[] byIn = new byte[8];
                        // A buffer of APISMemSize zeros wipes the whole region, so output slots
                        // still holding values from an earlier command cannot be read back as this
                        // command's results.
                        byte[] byZero = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byZero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byCmd, 0, byCmd.Length);

                        // Arguments start at offset 8; bytes 4 to 7 stay zero from the wipe.
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        byArg = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(byArg, 0, byArg.Length);

                        // The stream position is returned to the region start before the other
                        // side is signalled, and again after each read-back.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // The acknowledgement event is reset before the command event is set, so
                        // an acknowledgement left over from a previous exchange is not mistaken
                        // for this one's reply.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // After 10000 ms without an acknowledgement it reports ErrorID 10; the
                        // mutex is held at this point, so it is released before returning.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {

                            Error = true;
                            ErrorID = 10;

                            hAPIMutex.ReleaseMutex();

                            return;
                        }

                        // Each flag is true only when the stored int is exactly 1, so a stored 2
                        // reads as false.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        Done = BitConverter.ToInt32(byArg, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        Busy = BitConverter.ToInt32(byArg, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        Error = BitConverter.ToInt32(byArg, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        // The cast keeps only the low 16 bits of the stored int; for example 65537
                        // becomes 1.
                        ErrorID = (ushort)BitConverter.ToInt32(byArg, 0);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        return;
                    }

                    catch
                    {

                        // Any exception from the stream calls ends here with ErrorID 4, the same
                        // code as a mutex timeout, and the mutex is released because it was
                        // acquired before the try.
                        Error = true;
                        ErrorID = 4;
                        
                        hAPIMutex.ReleaseMutex();

                        return;
                    }
                }
            }

            /// <summary>
            /// Sends command 174 with four 4-byte inputs at offsets 8, 12, 16 and 20 (index, enable
            /// flag, IdentInGroup.Index, coordinate system). It then reads AxisIndex, Valid, Busy,
            /// Error and ErrorID from offsets 24 to 40.
            /// </summary>
            public void GroupReadConfiguration(int Index, bool Enable, IDENT_IN_GROUP IdentInGroup, MC_CoordSystem CoordSystem,
                                               ref int AxisIndex, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID)
            
            {
            
                // Valid is cleared up front, so any early failure reports it false.
                Valid = false;

                lock (MemoryLock)
                {

                    if (!CheckLinkStatus())
                    {

                        Error = true;
                        ErrorID = 3;

                        return;
                    }

                    if (!hAPIMutex.WaitOne(1000))
                    {

                        Error = true;
                        ErrorID = 4;

                        return;
                    }
                
                    try
                    {

                        byte[] byCmd = BitConverter.GetBytes(174);
                        byte[] byArg = new byte[4];
                        byte[] byIn = new byte[8];
                        byte[] byZero = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byZero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(byCmd, 0, byCmd.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        byArg = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(byArg, 0, byArg.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // The bool is sent as the int 1 or 0.
                        byArg = BitConverter.GetBytes(Enable? 1 : 0);
                        KSMSharedMem.Write(byArg, 0, byArg.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // Only the Index member of IdentInGroup is written to the region.
                        byArg = BitConverter.GetBytes(IdentInGroup.Index);
                        KSMSharedMem.Write(byArg, 0, byArg.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        // The enum is sent as its underlying int value.
                        byArg = BitConverter.GetBytes((int)CoordSystem);
                        KSMSharedMem.Write(byArg, 0, byArg.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!hAPIAckEvt.WaitOne(10000))
                        {

                            Error = true;
                            ErrorID = 10;

                            hAPIMutex.ReleaseMutex();

                            return;
                        }

                        // The outputs start at offset 24, directly after the last input at 20.
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        // AxisIndex is copied unchanged from the region, with no range check here.
                        AxisIndex = BitConverter.ToInt32(byArg, 0);

                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        Valid = BitConverter.ToInt32(byArg, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        Busy = BitConverter.ToInt32(byArg, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        Error = BitConverter.ToInt32(byArg, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(byArg, 0, 4);
                        ErrorID = (ushort)BitConverter.ToInt32(byArg, 0);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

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
			/// Sends command 175 using the same layout as UngroupAllAxes: the index at offset 8,
			/// and Done, Busy, Error and ErrorID read back from offsets 12 to 24.
			/// </summary>
			public void GroupEnable(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
			{
			
				// Done starts false, so a link, mutex or timeout failure never reports completion.
				Done = false;

				lock (MemoryLock)
				{

					if (!CheckLinkStatus())
					{

						Error = true;
						ErrorID = 3;

						return;
					}

					if (!hAPIMutex.WaitOne(1000))
					{

						Error = true;
						ErrorID = 4;

						return;
					}
				
					try
					{

						byte[] byCmd = BitConverter.GetBytes(175);
						byte[] byArg = new byte[4];

						byte[] byIn = new byte[8];
						byte[] byZero = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(byZero, 0, APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(byCmd, 0, byCmd.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
						byArg = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// The same 10 s acknowledgement timeout as the other commands; the mutex
						// is released before returning ErrorID 10.
						if (!hAPIAckEvt.WaitOne(10000))
						{

							Error = true;
							ErrorID = 10;

							hAPIMutex.ReleaseMutex();

							return;
						}

						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Done = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Busy = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Error = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						ErrorID = (ushort)BitConverter.ToInt32(byArg, 0);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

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
			/// Sends command 176 with the same input and output layout as GroupEnable, differing
			/// only in the command code.
			/// </summary>
			public void GroupDisable(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
			{
			
				// Done starts false, so a failure before the read-back leaves it false.
				Done = false;

				lock (MemoryLock)
				{

					if (!CheckLinkStatus())
					{

						Error = true;
						ErrorID = 3;

						return;
					}

					if (!hAPIMutex.WaitOne(1000))
					{

						Error = true;
						ErrorID = 4;

						return;
					}
				
					try
					{

						byte[] byCmd = BitConverter.GetBytes(176);
						byte[] byArg = new byte[4];

						byte[] byIn = new byte[8];
						byte[] byZero = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(byZero, 0, APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(byCmd, 0, byCmd.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
						byArg = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// The mutex is released on this timeout path because the normal release
						// below is skipped.
						if (!hAPIAckEvt.WaitOne(10000))
						{

							Error = true;
							ErrorID = 10;

							hAPIMutex.ReleaseMutex();

							return;
						}

						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Done = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Busy = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Error = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						ErrorID = (ushort)BitConverter.ToInt32(byArg, 0);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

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
			/// Sends command 177 with the index at offset 8, QueueIndex at 12, Length at 16 and
			/// position doubles from offset 20. Relative, the coordinate system and the execution
			/// mode follow at 532, 536 and 540. QueueIndex works both ways: it is written at 12 and
			/// overwritten from the same slot after the acknowledgement. Done, Busy, Error and
			/// ErrorID are read from 544 to 556.
			/// </summary>
			public void GroupSetPosition(int Index,          // Group index                   - input

                                         ref int QueueIndex,                // Queue index                     - output
                                         int Length,                        // Target position lenght          - input
                                         double[] Position,                  // Target position array           - input

                                         bool Relative,                      // Relative position               - input
                                         MC_CoordSystem CoordSystem,         // Coordinate system               - input
                                         MC_ExecutionMode ExecutionMode,     // Execution mode                  - input

                                         ref bool Done,                      // Done buffer mode                - output
                                         ref bool Busy,                      // Busy buffer mode                - output
                                         ref bool Error,                     // Error buffer mode               - output
                                         ref ushort ErrorID                  // Error ID buffer mode            - output
                                        )
			
			{
			
				// Done is cleared first, as in the other commands.
				Done = false;

				lock (MemoryLock)
				{

					if (!CheckLinkStatus())
					{

						Error = true;
						ErrorID = 3;

						return;
					}

					if (!hAPIMutex.WaitOne(1000))
					{

						Error = true;
						ErrorID = 4;

						return;
					}
				
					try
					{

						int i, iLength;

						byte[] byCmd = BitConverter.GetBytes(177);
						byte[] byArg = new byte[4];

						byte[] byIn = new byte[8];
						byte[] byZero = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(byZero, 0, APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(byCmd, 0, byCmd.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
						byArg = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						// The caller's current QueueIndex goes out as an input; the other side can
						// replace it in the same slot.
						byArg = BitConverter.GetBytes(QueueIndex);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
						// The Length value is written exactly as passed, even when fewer positions
						// are actually copied below.
						byArg = BitConverter.GetBytes(Length);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						// The copy count is the smaller of Length and Position.Length. For
						// example, Length 3 with a 5-element array writes 3 values. A null
						// Position throws here, which the catch reports as ErrorID 4.
						for (i = 0, iLength = Length < Position.Length? Length : Position.Length; i < iLength; i++)
						{
						
							// The offset (5 + i*2)*4 steps 8 bytes per double from offset 20: i =
							// 0 gives 20, i = 1 gives 28, i = 2 gives 36. The space up to offset
							// 532 holds 64 doubles.
							KSMSharedMem.Seek(APIOffset + (5 + i*2)*4, SeekOrigin.Begin);
							byIn = BitConverter.GetBytes(Position[i]);
							KSMSharedMem.Write(byIn, 0, byIn.Length);
						}

						// These three fields sit at fixed offsets after the position block,
						// whatever the number of positions copied.
						KSMSharedMem.Seek(APIOffset + 532, SeekOrigin.Begin);
						byArg = BitConverter.GetBytes(Relative? 1 : 0);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						KSMSharedMem.Seek(APIOffset + 536, SeekOrigin.Begin);
						byArg = BitConverter.GetBytes((int)CoordSystem);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						KSMSharedMem.Seek(APIOffset + 540, SeekOrigin.Begin);
						byArg = BitConverter.GetBytes((int)ExecutionMode);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						if (!hAPIAckEvt.WaitOne(10000))
						{

							Error = true;
							ErrorID = 10;

							hAPIMutex.ReleaseMutex();

							return;
						}

						// The possibly updated QueueIndex is read back from offset 12, the same
						// slot it was sent in.
						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						QueueIndex = BitConverter.ToInt32(byArg, 0);

						// The status outputs for this command start at offset 544, after the
						// execution mode at 540.
						KSMSharedMem.Seek(APIOffset + 544, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Done = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 548, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Busy = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 552, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Error = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 556, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						// The ErrorID is truncated to 16 bits, as in the other commands.
						ErrorID = (ushort)BitConverter.ToInt32(byArg, 0);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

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
            /// Sends command 205 with the index and enable flag as 4-byte ints at offsets 8 and 12.
            /// The velocity, acceleration and jerk factors follow as 8-byte doubles at 16, 24 and
            /// 32. It then reads Enabled, Busy, Error and ErrorID from offsets 40 to 52.
            /// </summary>
            public void GroupSetOverride(int Index,       // Group index                   - input

                                         bool Enable,           // Enable override               - input
                                         double VelFactor,      // Velocity factor               - input
                                         double AccFactor,      // Acceleration factor           - input
                                         double JerkFactor,     // Jerk factor                   - input

                                         ref bool Enabled,      // Override factors enabled      - output
                                         ref bool Busy,         // Busy buffer mode              - output
                                         ref bool Error,        // Error buffer mode             - output
                                         ref ushort ErrorID     // Error ID buffer mode          - output
                                        )
			
			{
			
				// Enabled is cleared before the checks, so a failed call reports the override as
				// not enabled.
				Enabled = false;

				lock (MemoryLock)
				{

					if (!CheckLinkStatus())
					{

						Error = true;
						ErrorID = 3;

						return;
					}

					if (!hAPIMutex.WaitOne(1000))
					{

						Error = true;
						ErrorID = 4;

						return;
					}
				
					try
					{

						byte[] byCmd = BitConverter.GetBytes(205);
						byte[] byArg = new byte[4];

						byte[] byIn = new byte[8];
						byte[] byZero = new byte[APISMemSize];

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(byZero, 0, APISMemSize);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(byCmd, 0, byCmd.Length);

						KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
						byArg = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
						byArg = BitConverter.GetBytes(Enable? 1 : 0);
						KSMSharedMem.Write(byArg, 0, byArg.Length);

						// Each factor is written as an 8-byte double, so the offsets step by 8
						// here instead of by 4.
						KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
						byIn = BitConverter.GetBytes(VelFactor);
						KSMSharedMem.Write(byIn, 0, byIn.Length);

						KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
						byIn = BitConverter.GetBytes(AccFactor);
						KSMSharedMem.Write(byIn, 0, byIn.Length);

						KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
						byIn = BitConverter.GetBytes(JerkFactor);
						KSMSharedMem.Write(byIn, 0, byIn.Length);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();

						// A missing acknowledgement yields ErrorID 10 after the mutex is released.
						if (!hAPIAckEvt.WaitOne(10000))
						{

							Error = true;
							ErrorID = 10;

							hAPIMutex.ReleaseMutex();

							return;
						}

						// The outputs begin at 40, right after the jerk factor that ends at offset
						// 39.
						KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Enabled = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Busy = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 48, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						Error = BitConverter.ToInt32(byArg, 0) == 1;

						KSMSharedMem.Seek(APIOffset + 52, SeekOrigin.Begin);
						KSMSharedMem.Read(byArg, 0, 4);
						ErrorID = (ushort)BitConverter.ToInt32(byArg, 0);

						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

						hAPIMutex.ReleaseMutex();

						return;
					}

					catch
					{

						// Exceptions from the stream calls are reported as ErrorID 4, and the
						// mutex is released because it was taken before the try.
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
