/*
 * Each method sends one motion-control request to a real-time process through a shared memory
 * stream and reads the reply from the same block. A call takes MemoryLock, checks the link, then
 * waits up to one second for hAPIMutex. While holding the mutex it zeroes APISMemSize bytes at
 * APIOffset, writes a function code at offset 0 and the inputs from offset 8 in machine byte
 * order. It then resets the acknowledgment event, sets the command event and waits up to ten
 * seconds. Replies sit at fixed offsets after the inputs, and failures are reported through the
 * Error and ErrorID arguments rather than by throwing.
 */
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// The KINGSTAR API interface.
    /// </summary>
    public partial class Subsystem : IApiSubsystem
    {
        /// <summary>
        /// An object implementing the PLCopen interface.
        /// </summary>
        public partial class PLCopen : IPLCopen
        {
        	/// <summary>
        	/// Requests the motion state of axis Index. Inputs fill bytes 8 to 19, and nine 4-byte
        	/// reply fields follow at offsets 20 to 52. Valid starts false, so any early return
        	/// leaves it false. Busy and the motion flags keep whatever the caller passed in on
        	/// those paths.
        	/// </summary>
        	public void ReadMotionState(int Index, bool Enable, MC_Source Source, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool ConstantVelocity, ref bool Accelerating, ref bool Decelerating, ref bool DirectionPositive, ref bool DirectionNegative)
			{
				// Arguments initialization
				Valid = false;

				// MemoryLock keeps callers of this object from interleaving seeks on the single
				// stream position. The mutex below is only ever taken while this lock is held.
				lock (MemoryLock)
				{
					// If APIC<->RTX wask is not currently running, return immediately
					if (!CheckLinkStatus())
					{
						// The link is down, so this reports mcWrongEnvironment without touching
						// shared memory or the mutex.
						Error = true;
						ErrorID = (ushort)MC_Error.mcWrongEnvironment;
						return;
					}
					
					// Make sure no other thread is accessing shared memory and wait for Ack event
					if (!hAPIMutex.WaitOne(1000))
					{
						// The mutex was not obtained within 1000 ms, so nothing was written and
						// there is nothing to release.
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						return;
					}
					else
					{
						try
						{
							// Assemble command message
							byte[] data  = BitConverter.GetBytes((int)KSFunctions.eMC_ReadMotionState);			// Offset 0: MC_ReadMotionState function
							byte[] value = new byte[4];															// Initialize value
							// This zero-filled buffer is the size of the request block. Writing it
							// first makes bytes 4 to 7, the reply slots and anything not written
							// below read as zero instead of data left from an earlier command.
							byte[] clear = new byte[APISMemSize];												// Initialize memory clearing buffer

							KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(clear, 0, APISMemSize);											// Clear shared memory
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            // The 4-byte function code goes at offset 0. Offsets 4 to 7 stay zero
                            // from the clear.
                            KSMSharedMem.Write(data, 0, data.Length);											// Write API function selector

                            KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
							value=BitConverter.GetBytes(Index);													// Offset 8: Index
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
							// Booleans are sent as a 4-byte 1 or 0, matching how the reply flags
							// are decoded.
							value=BitConverter.GetBytes(Enable ? 1 : 0);										// Offset 12; Enable
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
							value=BitConverter.GetBytes((int)Source);											// Offset 16; Source
                            KSMSharedMem.Write(value, 0, value.Length);

                            // Leaves the stream position at the block start before the block is
                            // handed over.
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            // Signal RTX64 process to read command and generate acknowledgment
                            hAPIAckEvt.Reset();
                            // The acknowledgment event is reset before the command event is set.
                            // In the other order a fast reply could be cleared and the wait below
                            // would run out, or a stale signal from an earlier command could be
                            // taken as this reply.
                            hAPICmdEvt.Set();

							// Wait 10 seconds for acknowledgment event
							if (!hAPIAckEvt.WaitOne(10000))
							{
								// On timeout the mutex is released here because this path leaves
								// the try block early. No reply field is read.
								Error = true;
								ErrorID = (ushort)MC_Error.mcTimeout;
								hAPIMutex.ReleaseMutex();
								return;
							}

                            // Read command
                            KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 20: Valid					
							// A flag is true only when the stored int is exactly 1. A stored 0, or
							// any other value such as 2, yields false.
							Valid=(BitConverter.ToInt32(value, 0) == 1);	
                            KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 24: Busy
							Busy=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 28: Error
							Error=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 32: ErrorID
							// The cast to UInt16 keeps only the low 16 bits in the default
							// unchecked context, so a stored 0x00010005 becomes 5. Error, read
							// just above, replaces any value the caller passed in.
							ErrorID=(UInt16)BitConverter.ToInt32(value, 0);
                            KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 36: ConstantVelocity
							ConstantVelocity=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 40: Accelerating
							Accelerating=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 44: Decelerating
							Decelerating=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 48, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 48: DirectionPositive
							DirectionPositive=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 52, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 52: DirectionNegative
							DirectionNegative=(BitConverter.ToInt32(value, 0) == 1);

                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            // On success the mutex is released only after every reply field is
                            // read, so no other caller can clear the block while it is being read.
                            hAPIMutex.ReleaseMutex();
						}
						catch
						{
							// Any exception from the stream or the conversions is reported as
							// mcLinkBusy. Outputs assigned before the failure keep their new
							// values.
							Error = true;
							ErrorID = (ushort)MC_Error.mcLinkBusy;
							hAPIMutex.ReleaseMutex();
							return;
						}
					}
				}

				return;
			}


			/// <summary>
			/// Same exchange as ReadMotionState, but the only inputs are at offsets 8 and 12, so
			/// the reply starts at 16. It holds Valid, Busy, Error and ErrorID, then nine flags
			/// from HomeAbsSwitch at 32 up to AxisWarning at 64, each a 4-byte field.
			/// </summary>
			public void ReadAxisInfo(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool HomeAbsSwitch, ref bool LimitSwitchPos, ref bool LimitSwitchNeg, ref bool Simulation, ref bool CommunicationReady, ref bool ReadyForPowerOn, ref bool PowerOn, ref bool IsHomed, ref bool AxisWarning)
			{
				// Arguments initialization
				Valid = false;

				lock (MemoryLock)
				{
					// If APIC<->RTX wask is not currently running, return immediately
					if (!CheckLinkStatus())
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcWrongEnvironment;
						return;
					}
					
					// Make sure no other thread is accessing shared memory and wait for Ack event
					if (!hAPIMutex.WaitOne(1000))
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						return;
					}
					else
					{
						try
						{
							// Assemble command message
							byte[] data  = BitConverter.GetBytes((int)KSFunctions.eMC_ReadAxisInfo);		// Offset 0: MC_ReadAxisInfo function
							byte[] value = new byte[4];													// Initialize value
							byte[] clear = new byte[APISMemSize];										// Initialize memory clearing buffer

							KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(clear, 0, APISMemSize);									// Clear shared memory
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(data, 0, data.Length);									// Write API function selector

                            KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
							// Index is written as a raw 4-byte int; no range check is made on this
							// side before the block is handed over.
							value=BitConverter.GetBytes(Index);											// Offset 8: Index
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
							value=BitConverter.GetBytes(Enable ? 1 : 0);								// Offset 12; Enable
                            KSMSharedMem.Write(value, 0, value.Length);

                            // Nothing is written at offset 16. The reply takes that slot, which
                            // the clear has already set to zero.
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            // Signal RTX64 process to read command and generate acknowledgment
                            hAPIAckEvt.Reset();
                            hAPICmdEvt.Set();

							// Wait 10 seconds for acknowledgment event
							if (!hAPIAckEvt.WaitOne(10000))
							{
								Error = true;
								ErrorID = (ushort)MC_Error.mcTimeout;
								hAPIMutex.ReleaseMutex();
								return;
							}

                            // Read command
                            KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                            // Valid is at 16 rather than 20 as in ReadMotionState, because there
                            // is no Source input before it.
                            KSMSharedMem.Read(value, 0, 4);																// Offset 16: Valid					
							Valid=(BitConverter.ToInt32(value, 0) == 1);	
                            KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 20: Busy
							Busy=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 24: Error
							Error=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 28: ErrorID
							ErrorID=(UInt16)BitConverter.ToInt32(value, 0);
                            KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 32: HomeAbsSwitch
							HomeAbsSwitch=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 36: LimitSwitchPos
							LimitSwitchPos=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 40: LimitSwitchNeg
							LimitSwitchNeg=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 44: Simulation
							Simulation=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 48, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 48: CommunicationReady
							CommunicationReady=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 52, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 52: ReadyForPowerOn
							ReadyForPowerOn=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 56, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 56: PowerOn
							PowerOn=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 60, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 60: IsHomed
							IsHomed=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 64, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 64: AxisWarning
							// The last reply field occupies bytes 64 to 67 of the block.
							AxisWarning=(BitConverter.ToInt32(value, 0) == 1);

                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
						}
						catch
						{
							Error = true; 
							ErrorID = (ushort)MC_Error.mcLinkBusy;
							hAPIMutex.ReleaseMutex();
							return;
						}
					}
				}

				return;
			}

			/// <summary>
			/// Same exchange with Index and Enable as inputs. The reply holds Valid, Busy, Error
			/// and ErrorID at offsets 16 to 28, then the axis error code at 32.
			/// </summary>
			public void ReadAxisError(int Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref ushort AxisErrorID)
			{
				// Arguments initialization
				Valid = false;

				lock (MemoryLock)
				{
					// If APIC<->RTX wask is not currently running, return immediately
					if (!CheckLinkStatus())
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcWrongEnvironment;
						return;
					}
					
					// Make sure no other thread is accessing shared memory and wait for Ack event
					if (!hAPIMutex.WaitOne(1000))
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						return;
					}
					else
					{
						try
						{
							// Assemble command message
							byte[] data  = BitConverter.GetBytes((int)KSFunctions.eMC_ReadAxisError);	// Offset 0: MC_ReadAxisError function
							byte[] value = new byte[4];													// Initialize value
							byte[] clear = new byte[APISMemSize];										// Initialize memory clearing buffer

							KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(clear, 0, APISMemSize);									// Clear shared memory
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(data, 0, data.Length);									// Write API function selector

                            KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
							value=BitConverter.GetBytes(Index);											// Offset 8: Index
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
							value=BitConverter.GetBytes(Enable ? 1 : 0);								// Offset 12; Enable
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            // Signal RTX64 process to read command and generate acknowledgment
                            hAPIAckEvt.Reset();
                            hAPICmdEvt.Set();

							// Wait 10 seconds for acknowledgment event
							if (!hAPIAckEvt.WaitOne(10000))
							{
								Error = true;
								ErrorID = (ushort)MC_Error.mcTimeout;
								hAPIMutex.ReleaseMutex();
								return;
							}

                            // Read command
                            KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 16: Valid					
							Valid=(BitConverter.ToInt32(value, 0) == 1);	
                            KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 20: Busy
							Busy=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 24: Error
							Error=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 28: ErrorID
							ErrorID=(UInt16)BitConverter.ToInt32(value, 0);
                            KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 32: AxisErrorID
							// Truncated to 16 bits in the same way as ErrorID.
							AxisErrorID=(UInt16)BitConverter.ToInt32(value, 0);

                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
						}
						catch
						{
							Error = true; 
							ErrorID = (ushort)MC_Error.mcLinkBusy;
							hAPIMutex.ReleaseMutex();
							return;
						}
					}
				}

				return;
			}

			/// <summary>
			/// Sends only Index, so the reply begins at offset 12 with Done, Busy, Error and
			/// ErrorID. Done starts false and stays false on every early exit.
			/// </summary>
			public void Reset(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
			{
				// Arguments initialization
				Done = false;

				lock (MemoryLock)
				{
					// If APIC<->RTX wask is not currently running, return immediately
					if (!CheckLinkStatus())
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcWrongEnvironment;
						return;
					}
					
					// Make sure no other thread is accessing shared memory and wait for Ack event
					if (!hAPIMutex.WaitOne(1000))
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						return;
					}
					else
					{
						try
						{
							// Assemble command message
							byte[] data  = BitConverter.GetBytes((int)KSFunctions.eMC_Reset);			// Offset 0: MC_Reset function
							byte[] value = new byte[4];													// Initialize value
							byte[] clear = new byte[APISMemSize];										// Initialize memory clearing buffer

							KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(clear, 0, APISMemSize);									// Clear shared memory
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(data, 0, data.Length);									// Write API function selector

                            KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
							value=BitConverter.GetBytes(Index);											// Offset 8: Index
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            // Signal RTX64 process to read command and generate acknowledgment
                            hAPIAckEvt.Reset();
                            hAPICmdEvt.Set();

							// Wait 10 seconds for acknowledgment event
							if (!hAPIAckEvt.WaitOne(10000))
							{
								Error = true;
								ErrorID = (ushort)MC_Error.mcTimeout;
								hAPIMutex.ReleaseMutex();
								return;
							}

                            // Read command
                            KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                            // Reply offsets start at 12 because no Enable field comes before them
                            // in this request.
                            KSMSharedMem.Read(value, 0, 4);																// Offset 12: Done					
							Done=(BitConverter.ToInt32(value, 0) == 1);	
                            KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 16: Busy
							Busy=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 20: Error
							Error=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 24: ErrorID
							ErrorID=(UInt16)BitConverter.ToInt32(value, 0);

                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
						}
						catch
						{
							Error = true;
							ErrorID = (ushort)MC_Error.mcLinkBusy;
							hAPIMutex.ReleaseMutex();
							return;
						}
					}
				}

				return;
			}

			/// <summary>
			/// Sends a cam table: header fields at offsets 8 to 28, then up to 2048 master
			/// positions and 2048 slave positions as 8-byte doubles. The reply sits after both
			/// arrays at offset 32800. Done starts false and is set only from the reply.
			/// </summary>
			public void CamTableSelect(int Index, MC_CamTable Table, IList<double> MasterPositions, IList<double> SlavePositions, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
			{
				// Arguments initialization
				Done = false;

				lock (MemoryLock)
				{
					// If APIC<->RTX wask is not currently running, return immediately
					if (!CheckLinkStatus())
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcWrongEnvironment;
						return;
					}
					
					// Make sure no other thread is accessing shared memory and wait for Ack event
					if (!hAPIMutex.WaitOne(1000))
					{
						Error = true;
						ErrorID = (ushort)MC_Error.mcLinkBusy;
						return;
					}
					else
					{
						try
						{
							// Assemble command message
							byte[] data  = BitConverter.GetBytes((int)KSFunctions.eMC_CamTableSelect);	// Offset 0: MC_CamTableSelect function
							byte[] value = new byte[4];													// Initialize value
							byte[] space = new byte[8];													// Initialize space
							byte[] clear = new byte[APISMemSize];										// Initialize memory clearing buffer

							KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(clear, 0, APISMemSize);									// Clear shared memory
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                            KSMSharedMem.Write(data, 0, data.Length);									// Write API function selector

                            KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
							value=BitConverter.GetBytes(Index);											// Offset 8: Index
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
							// Table.Length is sent as given, even when the loop below writes fewer
							// points.
							value=BitConverter.GetBytes(Table.Length);									// Offset 12; Length
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
							// These Table fields are written with however many bytes
							// BitConverter.GetBytes returns for their type, each starting at its
							// own 4-byte offset.
							value=BitConverter.GetBytes(Table.MasterAbsolute);							// Offset 16; MasterAbsolute
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
							value=BitConverter.GetBytes(Table.SlaveAbsolute);							// Offset 20; SlaveAbsolute
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
							value=BitConverter.GetBytes(Table.Periodic);								// Offset 24; Periodic
                            KSMSharedMem.Write(value, 0, value.Length);

                            KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
							// InterpolationType is cast to int, so it always takes the 4 bytes at
							// offset 28 just before the master array.
							value=BitConverter.GetBytes((int)Table.InterpolationType);					// Offset 28; InterpolationType
                            KSMSharedMem.Write(value, 0, value.Length);

							// Writes min(MasterPositions.Count, SlavePositions.Count,
							// Table.Length, 2048) pairs. For example, 5 masters, 3 slaves and a
							// Length of 10 write 3 pairs, and slots 3 onward stay zero. A zero or
							// negative Length writes no pairs, and a null list throws here and is
							// caught as mcLinkBusy.
							for(int i = 0; (i < MasterPositions.Count) && (i < SlavePositions.Count) && (i < Table.Length) && (i < 2048); i++)
							{
								// Master i sits at byte 32 + 8i. For i = 0 that is 32 and for i =
								// 2047 it is 16408, so the array fills bytes 32 to 16415.
								KSMSharedMem.Seek(APIOffset + (8 + 2 * i) * 4, SeekOrigin.Begin);
								space=BitConverter.GetBytes(MasterPositions[i]);
                                KSMSharedMem.Write(space, 0, space.Length);

								// Slave i sits at byte 16416 + 8i, directly after the master
								// array. For i = 0 that is 16416 and for i = 2047 it is 32792, so
								// the array ends at byte 32799.
								KSMSharedMem.Seek(APIOffset + (4104 + 2 * i) * 4, SeekOrigin.Begin);
								space=BitConverter.GetBytes(SlavePositions[i]);
                                KSMSharedMem.Write(space, 0, space.Length);
							}

                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            // Signal RTX64 process to read command and generate acknowledgment
                            hAPIAckEvt.Reset();
                            // The event reset comes before the set here too, for the same reason
                            // as in the other requests.
                            hAPICmdEvt.Set();

							// Wait 10 seconds for acknowledgment event
							if (!hAPIAckEvt.WaitOne(10000))
							{
								Error = true;
								ErrorID = (ushort)MC_Error.mcTimeout;
								hAPIMutex.ReleaseMutex();
								return;
							}

                            // Read command
                            KSMSharedMem.Seek(APIOffset + 32800, SeekOrigin.Begin);
                            // Offset 32800 is the first byte after the slave array. Done, Busy,
                            // Error and ErrorID follow in 4-byte steps up to 32812.
                            KSMSharedMem.Read(value, 0, 4);																// Offset 32800: Done					
							Done=(BitConverter.ToInt32(value, 0) == 1);	
                            KSMSharedMem.Seek(APIOffset + 32804, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 32804: Busy
							Busy=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 32808, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 32808: Error
							Error=(BitConverter.ToInt32(value, 0) == 1);
                            KSMSharedMem.Seek(APIOffset + 32812, SeekOrigin.Begin);
                            KSMSharedMem.Read(value, 0, 4);																// Offset 32812: ErrorID
							ErrorID=(UInt16)BitConverter.ToInt32(value, 0);

                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
						}
						catch
						{
							// Exceptions caught here include those raised while reading the
							// caller's lists, all reported as mcLinkBusy.
							Error = true;
							ErrorID = (ushort)MC_Error.mcLinkBusy;
							hAPIMutex.ReleaseMutex();
							return;
						}
					}
				}

				return;
			}
        }
    }
}
