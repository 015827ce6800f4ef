using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using RTX64 = RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API {
	/// <summary>
	/// Kingstar API subsystem.
	/// </summary>
	public partial class Subsystem : IApiSubsystem {
		/// <summary>
		/// PLCopen function blocks.
		/// </summary>
		public partial class PLCopen : IPLCopen {
		
			/// <summary>
			/// Writes a string parameter to the EtherCAT slave. (CoE)
			/// </summary>
			/// <param name="Axis">Axis</param>
			/// <param name="Index">EtherCAT slave (0-based)</param>
			/// <param name="QueueIndex">Queue index</param>
			/// <param name="ObjectIndex">Parameter object index</param>
			/// <param name="SubIndex">Parameter object subindex</param>
			/// <param name="Value">Parameter ASCII Value</param>
			/// <param name="Done">Done</param>
			/// <param name="Busy">Busy</param>
			/// <param name="Error">Error</param>
			/// <param name="ErrorID">Error id</param>
			public void EC_WriteStringParameter(bool Axis, Int32 Index, ref Int32 QueueIndex, UInt16 ObjectIndex, byte SubIndex, String Value, ref bool Done, ref bool Busy, ref bool Error, ref UInt16 ErrorID) {
				// M_EC_WriteParameter
				Done = false;
				// MemoryLock serializes threads in this process around the shared seek position,
				// while hAPIMutex below serializes every process that uses the same request area.
				lock(MemoryLock) {
					// Check media link state
					if (!CheckLinkStatus()) {
						Error = true;
						ErrorID = 3; // MC_NOT_READY
						return;
					}
					// Get API Mutex
					if (!hAPIMutex.WaitOne(1000)) {
						Error = true;
						ErrorID = 4; // MC_IO_ERROR
						return;
					}
					// Ready
					try {
						// Function code
						byte[] code = BitConverter.GetBytes(236);
						byte[] data = new byte[4];
						byte[] value = new byte[64];
						// The whole request area is zeroed first so that no field left over from
						// an earlier command, possibly with a different layout, is read by the
						// controller as part of this one.
						byte[] zero = new byte[APISMemSize];
						// Clear
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(zero, 0, APISMemSize);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Function code
						KSMSharedMem.Write(code, 0, code.Length);
						// Axis
						KSMSharedMem.Seek(APIOffset+8, SeekOrigin.Begin);
						// Booleans are sent as 4-byte integers, 1 or 0, and replies are read back
						// as true only when they equal exactly 1.
						data = BitConverter.GetBytes(Axis ? 1 : 0);
						KSMSharedMem.Write(data, 0, data.Length);
						// Index
						KSMSharedMem.Seek(APIOffset+12, SeekOrigin.Begin);
						data = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(data, 0, data.Length);
						// QueueIndex
						KSMSharedMem.Seek(APIOffset+16, SeekOrigin.Begin);
						data = BitConverter.GetBytes(QueueIndex);
						KSMSharedMem.Write(data, 0, data.Length);
						// ObjectIndex
						KSMSharedMem.Seek(APIOffset+20, SeekOrigin.Begin);
						data = BitConverter.GetBytes((int)ObjectIndex);
						KSMSharedMem.Write(data, 0, data.Length);
						// SubIndex
						KSMSharedMem.Seek(APIOffset+24, SeekOrigin.Begin);
						data = BitConverter.GetBytes((int)SubIndex);
						KSMSharedMem.Write(data, 0, data.Length);
						// ASCII Length
						KSMSharedMem.Seek(APIOffset+28, SeekOrigin.Begin);
						// The length written here is the full character count even when more than
						// 128 characters are given and only 128 are copied below.
						data = BitConverter.GetBytes(Value.Length);
						KSMSharedMem.Write(data, 0, data.Length);
						// Copy ASCII string
						KSMSharedMem.Seek(APIOffset+48, SeekOrigin.Begin);
						value = Encoding.ASCII.GetBytes(Value);
						// The byte count comes from the string's character count, capped at 128,
						// while the value array is replaced by the encoder's output; with ASCII
						// encoding each character yields one byte, so a 10-character value writes
						// 10 bytes starting at +48.
						KSMSharedMem.Write(value, 0, Math.Min(Value.Length, 128));
						// Set command bit
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Notify KSM
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						// Wait for acknowledge
						if (!hAPIAckEvt.WaitOne(10000)) {
							Error = true;
							ErrorID = 10; // MC_FUNCTION_BUSY
							// Release mutex
							hAPIMutex.ReleaseMutex();
							return;
						}
						// Get data
						// QueueIndex
						KSMSharedMem.Seek(APIOffset+16, SeekOrigin.Begin);
						// The queue index is an in/out field: the value sent at +16 is replaced by
						// whatever the controller wrote back into the same slot.
						KSMSharedMem.Read(data, 0, 4);
						QueueIndex = BitConverter.ToInt32(data, 0);
						// Done
						KSMSharedMem.Seek(APIOffset+32, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Done = (BitConverter.ToInt32(data, 0) == 1);
						// Busy
						KSMSharedMem.Seek(APIOffset+36, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Busy = (BitConverter.ToInt32(data, 0) == 1);
						// Error
						KSMSharedMem.Seek(APIOffset+40, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Error = (BitConverter.ToInt32(data, 0) == 1);
						// ErrorID
						KSMSharedMem.Seek(APIOffset+44, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						// Only the low 16 bits of the 32-bit error slot are kept.
						ErrorID = (UInt16)BitConverter.ToInt32(data, 0);
						// Clear
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Release mutex
						hAPIMutex.ReleaseMutex();
					}
					catch {
						Error = true;
						ErrorID = 4; // MC_IO_ERROR
						// Release mutex
						hAPIMutex.ReleaseMutex();
					}
				}
			}
			
			/// <summary>
			/// Reads a file from a slave.
			/// </summary>
			/// <param name="Axis">Axis</param>
			/// <param name="Index">EtherCAT slave (0-based)</param>
			/// <param name="Execute">Execute</param>
			/// <param name="Bootstrap">Bootstrap</param>
			/// <param name="LocalPath">Local path</param>
			/// <param name="FileName">File name</param>
			/// <param name="Password">Password</param>
			/// <param name="Done">Done</param>
			/// <param name="Busy">Busy</param>
			/// <param name="Error">Error</param>
			/// <param name="ErrorID">Error id</param>
			public void EC_ReadFile(bool Axis, Int32 Index, bool Execute, bool Bootstrap, String LocalPath, String FileName, UInt32 Password, ref bool Done, ref bool Busy, ref bool Error, ref UInt16 ErrorID) {
				// EC_ReadFile
				Done = false;
				// Null strings are rejected before the lock and the mutex are taken, so this early
				// return has nothing to release.
				if ((LocalPath == null) || (FileName == null)) {
					Error = true;
					ErrorID = 1; // MC_INVALID_OPERATION
					return;
				}
				lock(MemoryLock) {
					// Check media link state
					if (!CheckLinkStatus()) {
						Error = true;
						ErrorID = 3; // MC_NOT_READY
						return;
					}
					// Get API Mutex
					if (!hAPIMutex.WaitOne(1000)) {
						Error = true;
						ErrorID = 4; // MC_IO_ERROR
						return;
					}
					// Ready
					try {
						// Function code
						byte[] code = BitConverter.GetBytes(220);
						byte[] data = new byte[4];
						byte[] zero = new byte[APISMemSize];
						// Clear
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(zero             , 0, APISMemSize);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Function code
						KSMSharedMem.Write(code             , 0, code.Length);
						// Axis
						KSMSharedMem.Seek(APIOffset+8 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(Axis ? 1 : 0);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Index
						KSMSharedMem.Seek(APIOffset+12 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Execute
						KSMSharedMem.Seek(APIOffset+16 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(Execute ? 1 : 0);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Bootstrap
						KSMSharedMem.Seek(APIOffset+20 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(Bootstrap ? 1 : 0);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Local path
						KSMSharedMem.Seek(APIOffset+24 , SeekOrigin.Begin);
						// Only the lengths go into these slots; the text itself follows at +52 and
						// +308, with no terminator beyond the zeroes left by the earlier clear.
						data = BitConverter.GetBytes((UInt32)LocalPath.Length);
						KSMSharedMem.Write(data             , 0, data.Length);
						// File name
						KSMSharedMem.Seek(APIOffset+28 , SeekOrigin.Begin);
						data = BitConverter.GetBytes((UInt32)FileName.Length);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Password
						KSMSharedMem.Seek(APIOffset+32 , SeekOrigin.Begin);
						data = BitConverter.GetBytes((UInt32)Password);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Local path
						KSMSharedMem.Seek(APIOffset+52, SeekOrigin.Begin);
						// The path is copied at +52 and the file name at +308, which leaves 256
						// bytes for the path; the byte count equals the character count because
						// ASCII encoding produces one byte per character.
						KSMSharedMem.Write(Encoding.ASCII.GetBytes(LocalPath), 0, LocalPath.Length);
						// File name
						KSMSharedMem.Seek(APIOffset+308, SeekOrigin.Begin);
						KSMSharedMem.Write(Encoding.ASCII.GetBytes(FileName), 0, FileName.Length);
						// Set command bit
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Notify KSM
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						// Wait for acknowledge
						if (!hAPIAckEvt.WaitOne(10000)) {
							Error = true;
							ErrorID = 10; // MC_FUNCTION_BUSY
							// Release mutex
							hAPIMutex.ReleaseMutex();
							return;
						}
						// Get data
						// Done
						KSMSharedMem.Seek(APIOffset+36, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Done = (BitConverter.ToInt32(data, 0) == 1);
						// Busy
						KSMSharedMem.Seek(APIOffset+40, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Busy = (BitConverter.ToInt32(data, 0) == 1);
						// Error
						KSMSharedMem.Seek(APIOffset+44, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Error = (BitConverter.ToInt32(data, 0) == 1);
						// ErrorID
						KSMSharedMem.Seek(APIOffset+48, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						ErrorID = (UInt16)BitConverter.ToInt32(data, 0);
						// Clear
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Release mutex
						hAPIMutex.ReleaseMutex();
					}
					catch {
						Error = true;
						ErrorID = 4; // MC_IO_ERROR
						// Release mutex
						hAPIMutex.ReleaseMutex();
					}
				}
			}
			
			/// <summary>
			/// Sends a file to a slave and start its execution.
			/// </summary>
			/// <param name="Axis">Axis</param>
			/// <param name="Index">EtherCAT slave (0-based)</param>
			/// <param name="Execute">Execute</param>
			/// <param name="Bootstrap">Bootstrap</param>
			/// <param name="LocalPath">Local path</param>
			/// <param name="FileName">File name</param>
			/// <param name="Password">Password</param>
			/// <param name="Done">Done</param>
			/// <param name="Busy">Busy</param>
			/// <param name="Error">Error</param>
			/// <param name="ErrorID">Error id</param>
			public void EC_WriteFile(bool Axis, Int32 Index, bool Execute, bool Bootstrap, String LocalPath, String FileName, UInt32 Password, ref bool Done, ref bool Busy, ref bool Error, ref UInt16 ErrorID) {
				// EC_WriteFile
				Done = false;
				// Same null check as the read command; the request layout below is identical apart
				// from the function code.
				if ((LocalPath == null) || (FileName == null)) {
					Error = true;
					ErrorID = 1; // MC_INVALID_OPERATION
					return;
				}
				lock(MemoryLock) {
					// Check media link state
					if (!CheckLinkStatus()) {
						Error = true;
						ErrorID = 3; // MC_NOT_READY
						return;
					}
					// Get API Mutex
					if (!hAPIMutex.WaitOne(1000)) {
						Error = true;
						ErrorID = 4; // MC_IO_ERROR
						return;
					}
					// Ready
					try {
						// Function code
						byte[] code = BitConverter.GetBytes(221);
						byte[] data = new byte[4];
						byte[] zero = new byte[APISMemSize];
						// Clear
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(zero             , 0, APISMemSize);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Function code
						KSMSharedMem.Write(code             , 0, code.Length);
						// Axis
						KSMSharedMem.Seek(APIOffset+8 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(Axis ? 1 : 0);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Index
						KSMSharedMem.Seek(APIOffset+12 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(Index);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Execute
						KSMSharedMem.Seek(APIOffset+16 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(Execute ? 1 : 0);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Bootstrap
						KSMSharedMem.Seek(APIOffset+20 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(Bootstrap ? 1 : 0);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Local path
						KSMSharedMem.Seek(APIOffset+24 , SeekOrigin.Begin);
						data = BitConverter.GetBytes((UInt32)LocalPath.Length);
						KSMSharedMem.Write(data             , 0, data.Length);
						// File name
						KSMSharedMem.Seek(APIOffset+28 , SeekOrigin.Begin);
						data = BitConverter.GetBytes((UInt32)FileName.Length);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Password
						KSMSharedMem.Seek(APIOffset+32 , SeekOrigin.Begin);
						data = BitConverter.GetBytes((UInt32)Password);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Local path
						KSMSharedMem.Seek(APIOffset+52, SeekOrigin.Begin);
						KSMSharedMem.Write(Encoding.ASCII.GetBytes(LocalPath), 0, LocalPath.Length);
						// File name
						KSMSharedMem.Seek(APIOffset+308, SeekOrigin.Begin);
						KSMSharedMem.Write(Encoding.ASCII.GetBytes(FileName), 0, FileName.Length);
						// Set command bit
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Notify KSM
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						// Wait for acknowledge
						if (!hAPIAckEvt.WaitOne(10000)) {
							Error = true;
							ErrorID = 10; // MC_FUNCTION_BUSY
							// Release mutex
							hAPIMutex.ReleaseMutex();
							return;
						}
						// Get data
						// Done
						KSMSharedMem.Seek(APIOffset+36, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Done = (BitConverter.ToInt32(data, 0) == 1);
						// Busy
						KSMSharedMem.Seek(APIOffset+40, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Busy = (BitConverter.ToInt32(data, 0) == 1);
						// Error
						KSMSharedMem.Seek(APIOffset+44, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						Error = (BitConverter.ToInt32(data, 0) == 1);
						// ErrorID
						KSMSharedMem.Seek(APIOffset+48, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						ErrorID = (UInt16)BitConverter.ToInt32(data, 0);
						// Clear
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Release mutex
						hAPIMutex.ReleaseMutex();
					}
					catch {
						Error = true;
						ErrorID = 4; // MC_IO_ERROR
						// Release mutex
						hAPIMutex.ReleaseMutex();
					}
				}
			}
			
			/// <summary>
			/// Starts/stops the acquisition of data for the reference channel recorder.
			/// </summary>
			/// <param name="execute">On start, dataAcquisition is TRUE. To intentionally stop the acquisition before the trigger condition has been fulfilled, this parameter has to be set to FALSE again. The function block is not affected by fallings edges of this parameter.</param>
			/// <param name="length">Number of entries of channels to record (at most 8).</param>
			/// <param name="channels">Console channels to record</param>
			/// <param name="triggerChannel">Console channel used to trigger the recording.</param>
			/// <param name="triggerValue">Trigger value for the trigger data variable. </param>
			/// <param name="triggerType">Determines when the condition triggerChannel == triggerValue is satisfied. TRIG_BOTH means both directions always satisfy, which is effectively an immediate trigger.</param>
			/// <param name="duration">Duration of record after trigger.</param>
			/// <param name="done">TRUE if trigger condition has been satisfied</param>
			/// <param name="busy">TRUE when dataAcquisition is TRUE and measuring the data. After the trigger, busy is TRUE until the end of the measurement defined by the last parameters. If execute is set FALSE before fulfillment of the trigger condition, then MC_Log either aborts the acquisition in a controlled way and busy returns FALSE.</param>
			/// <param name="active">TRUE if function block is converting data.</param>
			/// <param name="error">TRUE if an error occurs.</param>
			/// <param name="errorID">ID of the error.</param>
			public void Log(
				bool execute,
				int length,
				MC_LogChannel[] channels,
				int triggerChannel,
				double triggerValue,
				MC_LogTriggerType triggerType,
				double duration,
				ref bool done,
				ref bool busy,
				ref bool active,
				ref bool error,
				ref UInt16 errorID
			) {
				// M_Log
				done = false;
				// The link check is made under the lock so that it is done for every command just
				// before the request area is used.
				lock(MemoryLock) {
					// Check media link state
					if (!CheckLinkStatus()) {
						error = true;
						errorID = 3; // MC_NOT_READY
						return;
					}
					// Get API Mutex
					if (!hAPIMutex.WaitOne(1000)) {
						error = true;
						errorID = 4; // MC_IO_ERROR
						return;
					}
					// Ready
					try {
						// Function code
						byte[] code = BitConverter.GetBytes(201);
						byte[] data = new byte[4];
						byte[] connection = new byte[8];
						byte[] zero = new byte[APISMemSize];
						// Clear
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						KSMSharedMem.Write(zero             , 0, APISMemSize);
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Function code
						KSMSharedMem.Write(code             , 0, code.Length);
						// Execute
						KSMSharedMem.Seek(APIOffset+8, SeekOrigin.Begin);
						data = BitConverter.GetBytes(execute ? 1 : 0);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Length
						KSMSharedMem.Seek(APIOffset+12 , SeekOrigin.Begin);
						data = BitConverter.GetBytes(length);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Channels
						for (int i = 0; ((i < length) && (i < 8)); i++) {
							// Each channel takes five 4-byte slots starting at slot 4, so channel
							// i begins at byte 16 + 20*i; channel 0 covers bytes 16..35 and
							// channel 7 covers bytes 156..175, just below the trigger channel at
							// 176.
							KSMSharedMem.Seek(APIOffset + (4 + 5 * i) * 4, SeekOrigin.Begin);
							data = BitConverter.GetBytes((int)channels[i].Source);
							KSMSharedMem.Write(data             , 0, data.Length);
							KSMSharedMem.Seek(APIOffset + (5 + 5 * i) * 4, SeekOrigin.Begin);
							data = BitConverter.GetBytes(channels[i].Index);
							KSMSharedMem.Write(data             , 0, data.Length);
							KSMSharedMem.Seek(APIOffset + (6 + 5 * i) * 4, SeekOrigin.Begin);
							data = BitConverter.GetBytes((int)channels[i].Variable);
							KSMSharedMem.Write(data             , 0, data.Length);
							KSMSharedMem.Seek(APIOffset + (7 + 5 * i) * 4, SeekOrigin.Begin);
							data = BitConverter.GetBytes(channels[i].Offset);
							KSMSharedMem.Write(data             , 0, data.Length);
							KSMSharedMem.Seek(APIOffset + (8 + 5 * i) * 4, SeekOrigin.Begin);
							data = BitConverter.GetBytes((int)channels[i].DataType);
							KSMSharedMem.Write(data             , 0, data.Length);
						}
						// TriggerChannel
						KSMSharedMem.Seek(APIOffset+176, SeekOrigin.Begin);
						data = BitConverter.GetBytes(triggerChannel);
						KSMSharedMem.Write(data             , 0, data.Length);
						// TriggerValue
						KSMSharedMem.Seek(APIOffset+180, SeekOrigin.Begin);
						// The trigger value and duration are 8-byte doubles, so the trigger type
						// lands at 188 and the duration at 192, and the reply block starts at 200
						// rather than following a 4-byte spacing.
						connection = BitConverter.GetBytes(triggerValue);
						KSMSharedMem.Write(connection       , 0, connection.Length);
						// TriggerType
						KSMSharedMem.Seek(APIOffset+188, SeekOrigin.Begin);
						data = BitConverter.GetBytes((int)triggerType);
						KSMSharedMem.Write(data             , 0, data.Length);
						// Duration
						KSMSharedMem.Seek(APIOffset+192, SeekOrigin.Begin);
						connection = BitConverter.GetBytes(duration);
						KSMSharedMem.Write(connection       , 0, connection.Length);
						// Set command bit
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Notify KSM
						hAPIAckEvt.Reset();
						hAPICmdEvt.Set();
						// Wait for acknowledge
						if (!hAPIAckEvt.WaitOne(10000)) {
							error = true;
							errorID = 10; // MC_FUNCTION_BUSY
							// Release mutex
							hAPIMutex.ReleaseMutex();
							return;
						}
						// Get data
						// Done
						KSMSharedMem.Seek(APIOffset+200, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						done = (BitConverter.ToInt32(data, 0) == 1);
						// Busy
						KSMSharedMem.Seek(APIOffset+204, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						busy = (BitConverter.ToInt32(data, 0) == 1);
						// Active
						KSMSharedMem.Seek(APIOffset+208, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						active = (BitConverter.ToInt32(data, 0) == 1);
						// Error
						KSMSharedMem.Seek(APIOffset+212, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						error = (BitConverter.ToInt32(data, 0) == 1);
						// ErrorID
						KSMSharedMem.Seek(APIOffset+216, SeekOrigin.Begin);
						KSMSharedMem.Read(data, 0, 4);
						errorID = (UInt16)BitConverter.ToInt32(data, 0);
						// Clear
						KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
						// Release mutex
						hAPIMutex.ReleaseMutex();
					}
					catch {
						error = true;
						errorID = 4; // MC_IO_ERROR
						// Release mutex
						hAPIMutex.ReleaseMutex();
					}
				}
			}
		}
	}
}
