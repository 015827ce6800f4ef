/*
 * Sends motion-control commands to another process through the shared memory stream KSMSharedMem,
 * one command per call, and copies its reply into the caller's ref flags. Every method follows the
 * same sequence: take MemoryLock, check the link, wait up to 1000 ms for hAPIMutex, zero the API
 * region, and write a 4-byte command code at APIOffset with parameters from byte 8. It then resets
 * the ack event, signals the command event, waits up to 10000 ms for the ack, and reads status
 * words placed right after the parameters. ErrorID is 3 when the link is down, 4 on a mutex
 * timeout or exception, and 10 on no ack.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Linq.Expressions;
using RennoLix.RTX64.RTAPI.Threading;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
namespace RennoLix.KINGSTAR
{
    namespace API
    {
        public partial class Subsystem : IApiSubsystem
        {
			public partial class PLCopen 			: IPLCopen
			{
#region APCmdlet
				/// <summary>
				/// Sends command code 214 with Index at byte 8 and TriggerInput.TouchProbeID at
				/// byte 12, then reads Done, Busy, Error and ErrorID from bytes 16, 20, 24 and 28.
				/// Busy is only assigned once the ack arrives, so on every failure path it keeps
				/// the value the caller passed in.
				/// </summary>
				public void AbortTrigger( int Index, MC_ProbeTrigger TriggerInput, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID )
				{
					// Cleared before anything else so that every early return, including the
					// link-down branch, reports Done as false rather than a value left over from
					// the caller's previous call.
					Done = false;
					// KSMSharedMem has a single shared stream position, so two threads
					// interleaving Seek, Write and Read would corrupt each other's command; this
					// lock keeps each whole transaction to one caller in this process.
					lock ( Subsystem.MemoryLock )
					{ /* Lock the shared memory transaction */

						// When the link check fails, no memory is touched and the mutex is never
						// waited on, so the else branch has nothing to release.
						if ( Subsystem.CheckLinkStatus( ) )
						{ bool acquired = Subsystem.hAPIMutex.WaitOne( 1000 );

							// The mutex is not owned on this path, which is why it returns before
							// the try instead of falling into the catch, which releases the mutex.
							if ( acquired == false )
							{ Error = true;
								ErrorID = 4;
								return;
							}

							try
							{ /* Load the KSM command mutex */
								// The 4-byte code fills bytes 0 to 3 of the region; bytes 4 to 7
								// are never written by these commands and stay zero from the clear
								// below.
								byte[] ApiCmdInputBuffer = BitConverter.GetBytes( (Int32) 214 );
								byte[] ApiCmdOutputBuffer = new byte[4] { 0, 0, 0, 0 };
								byte[] ApiMemBuffer = new byte[Subsystem.APISMemSize];

								// Zeroing all APISMemSize bytes first means any slot this command
								// does not write, and every reply slot, starts at zero instead of
								// holding data from the previous command.
								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiMemBuffer, 0, Subsystem.APISMemSize );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiCmdInputBuffer, 0, ApiCmdInputBuffer.Length );

								// Each parameter sits in a fixed slot measured from APIOffset, and
								// a Seek before every write keeps the offset exact no matter where
								// the previous write left the stream position.
								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 8, System.IO.SeekOrigin.Begin );

								ApiCmdOutputBuffer = BitConverter.GetBytes( Index );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 12, System.IO.SeekOrigin.Begin );

								ApiCmdOutputBuffer = BitConverter.GetBytes( TriggerInput.TouchProbeID );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );

								/* Send the API command */
								Subsystem.hAPIAckEvt.Reset();
								// The ack event was reset just above, before this Set, so an ack
								// left over from an earlier command cannot satisfy the wait below;
								// only one raised after this signal can.
								Subsystem.hAPICmdEvt.Set( );

								/* Wait for MC Link to acknowledge the command */
								bool acked = Subsystem.hAPIAckEvt.WaitOne( 10000 );

								// This return leaves the try without reaching the normal release
								// further down, so the mutex has to be released here or it would
								// stay owned.
								if ( acked == false )
								{
									Error = true;
									ErrorID = 10;

									Subsystem.hAPIMutex.ReleaseMutex( );
									return;
								}

								/* Read returned parameters from shared memory */
								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 16, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								// Each reply word is decoded as a UInt32, and only the value 1
								// maps to true; 0, 2 or any other value gives false.
								Done = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 20, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								Busy = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 24, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								Error = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 28, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								// Only the low 16 bits of the 32-bit reply word survive the cast,
								// e.g. 0x00010005 becomes 5.
								ErrorID = (ushort)BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								// On the normal path the mutex is released exactly once, here; any
								// exception thrown between the clear and this point goes to the
								// catch instead.
								Subsystem.hAPIMutex.ReleaseMutex( );
								return;
							}

							catch
							{
								// Any exception from Seek, Write or Read is reported with ErrorID
								// 4, the same code as a mutex timeout, so ErrorID alone cannot
								// tell these two cases apart.
								Error = true;
								ErrorID = 4;

								Subsystem.hAPIMutex.ReleaseMutex( );
								return;	
							}
						}
						else
						{ Error = true;
							// Only Error and ErrorID change on this path; Done was cleared on
							// entry and Busy keeps the caller's value.
							ErrorID = 3;
						}
					}
				}

				/// <summary>
				/// Sends command code 215 with a header of Index, Enable, Switches.Count,
				/// Outputs.Count, EnableMask and ValueSource in the slots at bytes 8 to 28,
				/// followed by three packed tables for cam switches, outputs and tracks. The reply
				/// fields InOperation, Busy, Error and ErrorID are read from bytes 32 to 44. A null
				/// list throws inside the try when its Count is read, and that is reported as
				/// ErrorID 4.
				/// </summary>
				public void DigitalCamSwitch( int Index, bool Enable, IList<MC_CamSwitch> Switches, IList<MC_Output> Outputs, IList<MC_Track> Tracks, UInt32 EnableMask, MC_Source ValueSource, ref bool InOperation, ref bool Busy, ref bool Error, ref ushort ErrorID )
				{
					// Here InOperation is the flag cleared on entry, so every early return reports
					// the cam switch as not operating.
					InOperation = false;
					lock ( Subsystem.MemoryLock )
					{ /* Lock the shared memory transaction */

						if ( Subsystem.CheckLinkStatus( ) )
						{ bool acquired = Subsystem.hAPIMutex.WaitOne( 1000 );

							if ( acquired == false )
							{ Error = true;
								ErrorID = 4;
								return;
							}

							try
							{ /* Load the KSM command mutex */
								byte[] ApiCmdInputBuffer = BitConverter.GetBytes( (Int32) 215 );
								byte[] ApiCmdOutputBuffer = new byte[4] { 0, 0, 0, 0 };
								// This is scratch space for the switch and track fields; each
								// GetBytes call replaces it, so the number of bytes written always
								// follows that field's type.
								byte[] ApiCmdBuffer = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
								byte[] ApiMemBuffer = new byte[Subsystem.APISMemSize];

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiMemBuffer, 0, Subsystem.APISMemSize );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiCmdInputBuffer, 0, ApiCmdInputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 8, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( Index );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 12, System.IO.SeekOrigin.Begin );
								// BitConverter.GetBytes(bool) returns a single byte, so only byte
								// 12 is written; bytes 13 to 15 stay zero from the clear.
								ApiCmdOutputBuffer = BitConverter.GetBytes( Enable );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 16, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( Switches.Count );	/* Actual Switches Count */
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 20, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( Outputs.Count );	/* Actual Digital Outputs Count */
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 24, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( EnableMask );		/* EnableMask */
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + 28, System.IO.SeekOrigin.Begin );
								// The enum is cast to int so that its numeric value is sent as a
								// 4-byte word.
								ApiCmdOutputBuffer = BitConverter.GetBytes( (int) ValueSource );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								// Each switch gets a 10-word (40-byte) record starting at word 12,
								// which is byte 48. Its fields sit at record words 0, 2, 4, 6, 7
								// and 8, leaving two words each for FirstOnPosition,
								// LastOnPosition and Duration. For i = 1, TrackNumber lands at (12
								// + 10) * 4 = byte 88. The cap of 256 keeps the last record, i =
								// 255, in words 2562 to 2571, ending where the output table begins
								// at word 2572.
								for ( int i=0; i<Switches.Count && i<256; i++)
								{ /* Parse the camming switches */
									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((12+(i*10))*4), System.IO.SeekOrigin.Begin );		/* Switch[i].TrackNumber */
									ApiCmdOutputBuffer = BitConverter.GetBytes( Switches[i].TrackNumber );
									Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((14+(i*10))*4), System.IO.SeekOrigin.Begin );		/* Switch[i].FirstOnPosition */
									ApiCmdBuffer = BitConverter.GetBytes( Switches[i].FirstOnPosition );
									Subsystem.KSMSharedMem.Write( ApiCmdBuffer, 0, ApiCmdBuffer.Length );

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((16+(i*10))*4), System.IO.SeekOrigin.Begin );		/* Switch[i].LastOnPosition */
									ApiCmdBuffer = BitConverter.GetBytes( Switches[i].LastOnPosition );
									Subsystem.KSMSharedMem.Write( ApiCmdBuffer, 0, ApiCmdBuffer.Length );

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((18+(i*10))*4), System.IO.SeekOrigin.Begin );		/* Switch[i].AxisDirection */
									ApiCmdOutputBuffer = BitConverter.GetBytes( Switches[i].AxisDirection );
									Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
	
									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((19+(i*10))*4), System.IO.SeekOrigin.Begin );		/* Switch[i].CamSwitchMode */
									ApiCmdOutputBuffer = BitConverter.GetBytes( Switches[i].CamSwitchMode );
									Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((20+(i*10))*4), System.IO.SeekOrigin.Begin );		/* Switch[i].Duration */
									ApiCmdBuffer = BitConverter.GetBytes( Switches[i].Duration );
									Subsystem.KSMSharedMem.Write( ApiCmdBuffer, 0, ApiCmdBuffer.Length );
								}

								// Outputs and tracks share one loop, so entry i of each list is
								// written together and the count is the smallest of Outputs.Count,
								// Tracks.Count and 32. With 5 outputs and 3 tracks, only 3 of each
								// are written and the rest stay zero. Output records are 3 words
								// each from word 2572, so 32 of them end at word 2668, where the
								// 6-word track records begin.
								for ( int i=0; i<Outputs.Count && i<Tracks.Count && i<32; i++)
								{ /* Parse the digital outputs */

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((2572+(i*3))*4), System.IO.SeekOrigin.Begin );		/* Outputs[i].SelectOutAxis */
									// Axis is sent as a full 4-byte word holding 1 or 0, unlike
									// Enable in the header, which is sent as a single byte.
									ApiCmdOutputBuffer = BitConverter.GetBytes( (Outputs[i].Axis) ? 1 : 0 );
									Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((2573+(i*3))*4), System.IO.SeekOrigin.Begin );		/* Outputs[i].Index */
									ApiCmdOutputBuffer = BitConverter.GetBytes( Outputs[i].Index );
									Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((2574+(i*3))*4), System.IO.SeekOrigin.Begin );		/* Outputs[i].Offset */
									ApiCmdOutputBuffer = BitConverter.GetBytes( Outputs[i].Offset );
									Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

									// Track i starts at word 2668 + 6i, with its three fields two
									// words apart; i = 2 puts OnCompensation at word 2680, byte
									// 10720 from APIOffset, and the last track, i = 31, ends at
									// byte 11440.
									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((2668+(i*6))*4), System.IO.SeekOrigin.Begin );		/* Tracks[i].OnCompensation */
									ApiCmdBuffer = BitConverter.GetBytes( Tracks[i].OnCompensation );
									Subsystem.KSMSharedMem.Write( ApiCmdBuffer, 0, ApiCmdBuffer.Length );

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((2670+(i*6))*4), System.IO.SeekOrigin.Begin );		/* Tracks[i].OffCompensation */
									ApiCmdBuffer = BitConverter.GetBytes( Tracks[i].OffCompensation );
									Subsystem.KSMSharedMem.Write( ApiCmdBuffer, 0, ApiCmdBuffer.Length );

									Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + ((2672+(i*6))*4), System.IO.SeekOrigin.Begin );		/* Tracks[i].Hysteresis */
									ApiCmdBuffer = BitConverter.GetBytes( Tracks[i].Hysteresis );
									Subsystem.KSMSharedMem.Write( ApiCmdBuffer, 0, ApiCmdBuffer.Length );
								}

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );

								/* Send the API command */
								Subsystem.hAPIAckEvt.Reset();
								Subsystem.hAPICmdEvt.Set();

								/* Wait for MC Link to acknowledge the command */
								bool acked = Subsystem.hAPIAckEvt.WaitOne( 10000 );

								if ( acked == false )
								{
									Error = true;
									ErrorID = 10;

									Subsystem.hAPIMutex.ReleaseMutex( );
									return;
								}

								/* Read returned parameters from shared memory */
								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 32, System.IO.SeekOrigin.Begin );

								// Reply words begin at byte 32, right after the ValueSource slot
								// at 28; none of the tables written above is read back.
								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								InOperation = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 36, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								Busy = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 40, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								Error = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 44, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								ErrorID = (ushort)BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.hAPIMutex.ReleaseMutex( );
								return;
							}

							catch
							{
								// This also covers a null Switches, Outputs or Tracks list; the
								// mutex is still owned here, so it must be released before
								// returning.
								Error = true;
								ErrorID = 4;

								Subsystem.hAPIMutex.ReleaseMutex( );
								return;	
							}
						}
						else
						{ Error = true;
							ErrorID = 3;
						}
					}
				}

				/// <summary>
				/// Sends command code 212 with Index at byte 8, QueueIndex at 12 and Amplitude at
				/// 16, then reads Done, Busy, CommandAborted, Error and ErrorID from bytes 24 to
				/// 40. QueueIndex is both input and output: after the ack, its slot is read back,
				/// so it takes whatever value is there then, which is the value sent if that slot
				/// was left unchanged. On failure paths it keeps its input value.
				/// </summary>
				public void CommandTest( int Index, ref int QueueIndex, double	Amplitude, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID )
				{
					Done = false;
					lock ( Subsystem.MemoryLock )
					{ /* Lock the shared memory transaction */

						if ( Subsystem.CheckLinkStatus( ) )
						{ bool acquired = Subsystem.hAPIMutex.WaitOne( 1000 );

							if ( acquired == false )
							{ Error = true;
								ErrorID = 4;
								return;
							}

							try
							{ /* Load the KSM command mutex */
								byte[] ApiCmdInputBuffer = BitConverter.GetBytes( (Int32) 212 );
								byte[] ApiCmdOutputBuffer = new byte[4] { 0, 0, 0, 0 };
								byte[] ApiCmdBuffer = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
								byte[] ApiMemBuffer = new byte[Subsystem.APISMemSize];

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiMemBuffer, 0, Subsystem.APISMemSize );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiCmdInputBuffer, 0, ApiCmdInputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 8, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( Index );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 12, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( (Int32) QueueIndex );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 16, System.IO.SeekOrigin.Begin );
								// A double converts to 8 bytes, filling bytes 16 to 23, which is
								// why this command's reply starts at byte 24 rather than 20.
								ApiCmdBuffer = BitConverter.GetBytes( Amplitude );
								Subsystem.KSMSharedMem.Write( ApiCmdBuffer, 0, ApiCmdBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );

								/* Send the API command */
								Subsystem.hAPIAckEvt.Reset();
								Subsystem.hAPICmdEvt.Set( );

								/* Wait for MC Link to acknowledge the command */
								bool acked = Subsystem.hAPIAckEvt.WaitOne( 10000 );

								if ( acked == false )
								{
									Error = true;
									ErrorID = 10;

									Subsystem.hAPIMutex.ReleaseMutex( );
									return;
								}

								/* Read returned parameters from shared memory */
								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 12, System.IO.SeekOrigin.Begin );
								
								// Reading slot 12 again, rather than a new slot, is what returns
								// QueueIndex to the caller; it is decoded as a signed Int32,
								// unlike the flag words.
								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								QueueIndex = BitConverter.ToInt32( ApiCmdOutputBuffer, 0 );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 24, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								Done = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 28, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								Busy = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 32, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								// CommandAborted sits between Busy and Error, which shifts Error
								// and ErrorID to bytes 36 and 40 in this command's reply.
								CommandAborted = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 36, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								Error = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 40, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );
								ErrorID = (ushort)BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.hAPIMutex.ReleaseMutex( );
								return;
							}

							catch
							{
								Error = true;
								ErrorID = 4;

								Subsystem.hAPIMutex.ReleaseMutex( );
								return;	
							}
						}
						else
						{ Error = true;
							ErrorID = 3;
						}
					}
				}
#endregion

#region MCLinkApiCore
				/// <summary>
				/// Sends command code 171 with Index at byte 8, AxisIndex at 12 and
				/// IdentInGroup.Index at 16, then reads Done, Busy, Error and ErrorID from bytes 20
				/// to 32. Only the Index member of IdentInGroup is sent.
				/// </summary>
				public void AddAxisToGroup( int Index, int AxisIndex, IDENT_IN_GROUP IdentInGroup, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID )
				{
					Done = false;
					lock ( Subsystem.MemoryLock )
					{ /* Lock the shared memory transaction */

						if ( Subsystem.CheckLinkStatus( ) )
						{ bool acquired = Subsystem.hAPIMutex.WaitOne( 1000 );

							if ( acquired == false )
							{ Error = true;
								ErrorID = 4;
								return;
							}

							try
							{ /* Load the KSM command mutex */
								byte[] ApiCmdInputBuffer = BitConverter.GetBytes( (Int32) 171 );
								byte[] ApiCmdOutputBuffer = new byte[4] { 0, 0, 0, 0 };
								byte[] ApiMemBuffer = new byte[Subsystem.APISMemSize];

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								// The clear matters here because the reply slots at 20 to 32 would
								// otherwise still hold words written by whichever command used the
								// region last.
								Subsystem.KSMSharedMem.Write( ApiMemBuffer, 0, Subsystem.APISMemSize );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiCmdInputBuffer, 0, ApiCmdInputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 8, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( Index );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 12, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( (Int32) AxisIndex );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 16, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( IdentInGroup.Index );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );

								/* Send the API command */
								Subsystem.hAPIAckEvt.Reset();
								Subsystem.hAPICmdEvt.Set( );

								/* Wait for MC Link to acknowledge the command */
								bool acked = Subsystem.hAPIAckEvt.WaitOne( 10000 );

								if ( acked == false )
								{
									Error = true;
									ErrorID = 10;

									Subsystem.hAPIMutex.ReleaseMutex( );
									return;
								}

								/* Read returned parameters from shared memory */
								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 20, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								// As in the other commands, a reply word of exactly 1 sets the
								// flag and any other value clears it.
								Done = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;
								
								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 24, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								Busy = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 28, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								Error = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 32, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								ErrorID = (ushort)BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.hAPIMutex.ReleaseMutex( );
								return;
							}

							catch
							{
								Error = true;
								ErrorID = 4;

								Subsystem.hAPIMutex.ReleaseMutex( );
								return;	
							}
						
						}
						else
						{ Error = true;
							ErrorID = 3;
						}
					}
				}

				/// <summary>
				/// Sends command code 172 with Index at byte 8 and IdentInGroup.Index at 12,
				/// carrying no axis number, then reads Done, Busy, Error and ErrorID from bytes 16
				/// to 28, immediately after the two parameters.
				/// </summary>
				public void RemoveAxisFromGroup( int Index, IDENT_IN_GROUP IdentInGroup, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID )
				{
					Done = false;
					lock ( Subsystem.MemoryLock )
					{ /* Lock the shared memory transaction */

						if ( Subsystem.CheckLinkStatus( ) )
						{ bool acquired = Subsystem.hAPIMutex.WaitOne( 1000 );

							if ( acquired == false )
							{ Error = true;
								ErrorID = 4;
								return;
							}

							try
							{ /* Load the KSM command mutex */
								byte[] ApiCmdInputBuffer = BitConverter.GetBytes( (Int32) 172 );
								byte[] ApiCmdOutputBuffer = new byte[4] { 0, 0, 0, 0 };
								byte[] ApiMemBuffer = new byte[Subsystem.APISMemSize];

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiMemBuffer, 0, Subsystem.APISMemSize );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Write( ApiCmdInputBuffer, 0, ApiCmdInputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 8, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( Index );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 12, System.IO.SeekOrigin.Begin );
								ApiCmdOutputBuffer = BitConverter.GetBytes( IdentInGroup.Index );
								Subsystem.KSMSharedMem.Write( ApiCmdOutputBuffer, 0, ApiCmdOutputBuffer.Length );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );

								/* Send the API command */
								Subsystem.hAPIAckEvt.Reset();
								// The event pair is used in the same order as in every other
								// command: reset the ack, signal the command, then wait for the
								// ack.
								Subsystem.hAPICmdEvt.Set( );

								/* Wait for MC Link to acknowledge the command */
								bool acked = Subsystem.hAPIAckEvt.WaitOne( 10000 );

								if ( acked == false )
								{
									Error = true;
									ErrorID = 10;

									Subsystem.hAPIMutex.ReleaseMutex( );
									return;
								}

								/* Read returned parameters from shared memory */
								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 16, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								Done = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 20, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								Busy = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 24, System.IO.SeekOrigin.Begin );

								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								Error = ( BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 ) == 1 ) ? true : false;

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset + 28, System.IO.SeekOrigin.Begin );
								Subsystem.KSMSharedMem.Read( ApiCmdOutputBuffer, 0, 4 );
								// ErrorID is cut to its low 16 bits here as well, so reply codes
								// above 65535 wrap.
								ErrorID = (ushort)BitConverter.ToUInt32( ApiCmdOutputBuffer, 0 );

								Subsystem.KSMSharedMem.Seek( Subsystem.APIOffset, System.IO.SeekOrigin.Begin );
								Subsystem.hAPIMutex.ReleaseMutex( );
								return;
							}

							catch
							{
								// Done keeps whatever it held when the exception was thrown: false
								// unless the first reply read had already completed.
								Error = true;
								ErrorID = 4;

								Subsystem.hAPIMutex.ReleaseMutex( );
								return;	
							}
						
						}
						else
						{ Error = true;
							ErrorID = 3;
						}
					}
				}
#endregion
			}
        }
    }
}
