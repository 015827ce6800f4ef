/*
 * Sends axis configuration and position commands to a separate runtime by writing fixed-layout
 * records into a shared command memory, then waiting for a reply in that same memory. Every method
 * follows one handshake: check that the subsystem is running, take the in-process lock on
 * CmdMemory and then CmdMutex, zero the whole command area, write a four-byte function code at
 * offset 0 and the arguments from offset 8, signal CmdReqEvt, and wait up to ten seconds for
 * CmdAckEvt. The error code is then read from offset 4, with any result after it. The offsets each
 * method writes must match what the receiver expects for that function code, so moving or resizing
 * a field changes the protocol. Failures map to fixed codes: errSubsystemNotRunning before
 * locking, errLinkBusy when the mutex is not free within one second, errTimeout when no ack
 * arrives, and errFailed for an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System.Threading;

namespace RennoLix.KINGSTAR.Local.Api
{
    // Definition of Motion - IMotion
    public partial class Motion : IMotion, IMotionInternal
    {
		// Set Axis Velocity Pid
		public KsError SetAxisVelocityPid(int Index, McPidSettings Settings)
		{
			// Check Subsystem is Running
			if (!_api.SubsystemIsRunning().Value)
				return KsError.errSubsystemNotRunning;

			// Global Lock
			lock (_api.CmdMemory)
			{
				// Acquire Global Mutex
				if (!_api.CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				// The lock only serializes threads in this process. CmdMutex, acquired just above
				// with a one-second limit, guards the shared area against other users, and the
				// timeout, success and exception paths below each release it before returning.
				try
				{
					// Compose Message in Memory
					byte[] MyBytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisVelocityPid);
					// Sized to the whole command area so that one write can blank it; a new buffer
					// of APISMemSize bytes is allocated on each call.
					byte[] ZeroBytes = new byte[_api.APISMemSize];

					// Clear outbound and Set Command
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					// Zeroing first means any slot this command does not set, including the result
					// word at bytes 4 to 7, reads as zero instead of holding values left by the
					// previous command.
					_api.CmdMemory.Write(ZeroBytes, 0, _api.APISMemSize);
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					// The function code is written as a four-byte int at offset 0 after the zero
					// fill; reversing these two writes would blank it again. It tells the receiver
					// how to read everything from offset 8 onward.
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					// Copy to Memory

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					// Index occupies bytes 8 to 11. For example, Index 3 is written as the four
					// bytes of the int 3 in the machine's byte order.
					MyBytes = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(12, SeekOrigin.Begin);
					// From offset 12 the gain fields sit in slots 8 bytes apart (12, 20, 28 and so
					// on), and each write is preceded by an explicit Seek, so each value written
					// must fit its slot without running into the next one.
					MyBytes = BitConverter.GetBytes(Settings.KP);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(20, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KI);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(28, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KILimitPercent);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(36, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KD);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(44, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KV);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(52, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KAA);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(60, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KAD);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(68, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KJ);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(76, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.ReducedGainsDelay);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(84, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.RgFactor);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(92, SeekOrigin.Begin);
					// Booleans travel as four-byte ints, 1 for true and 0 for false. So
					// KIStoppedOnly set to true becomes the int 1 in bytes 92 to 95; these flag
					// slots are 4 bytes wide, unlike the 8-byte gain slots.
					int KIStoppedOnly = 0;
					if(Settings.KIStoppedOnly)
						KIStoppedOnly = 1;
					MyBytes = BitConverter.GetBytes(KIStoppedOnly);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(96, SeekOrigin.Begin);
					// KDUseSecondEncoder uses the same 0/1 encoding in bytes 96 to 99, after which
					// the 8-byte spacing resumes at offset 100 for the output limits.
					int KDUseSecondEncoder = 0;
					if (Settings.KDUseSecondEncoder)
						KDUseSecondEncoder = 1;
					MyBytes = BitConverter.GetBytes(KDUseSecondEncoder);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(100, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.MinimumOutput);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(108, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.MaximumOutput);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					// Leaves the stream at offset 0 before control passes to the other side.
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					// Raise Request Event to API
					_api.CmdAckEvt.WaitOne(0);
					// If an ack was left signaled from an earlier exchange, the zero-timeout wait
					// just before this consumes it, so it cannot satisfy the ten-second wait
					// below.
					_api.CmdReqEvt.Set();

					// Wait for Ack Event from API
					if (!_api.CmdAckEvt.WaitOne(10000))
					{
						// Release Global Mutex
						_api.CmdMutex.ReleaseMutex();

						// Only reports that no acknowledgement arrived within 10000 ms; the mutex
						// has already been released so later callers are not blocked.
						return KsError.errTimeout;
					}

					// Retrieve Results
					_api.CmdMemory.Seek(4, SeekOrigin.Begin);
					// MyBytes still holds the bytes of the last field written. Only its first four
					// bytes are overwritten with the result word from offset 4, and only those
					// four are decoded below.
					_api.CmdMemory.Read(MyBytes, 0, 4);
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					// Release Global Mutex
					_api.CmdMutex.ReleaseMutex();

					// The int from offset 4 is cast directly to KsError, so the receiver's
					// numbering must match this enum.
					return (KsError)BitConverter.ToInt32(MyBytes, 0);
				}
				catch
				{
					// Release Global Mutex
					_api.CmdMutex.ReleaseMutex();

					// Any exception inside the exchange, such as a stream error, releases the
					// mutex and collapses to errFailed, so the exception's details are discarded.
					return KsError.errFailed;
				}
			}
		}

        // Set Axis Torque PID
		public KsError SetAxisTorquePid(int Index, McPidSettings Settings)
		{
			// Check Subsystem is Running
			if (!_api.SubsystemIsRunning().Value)
				return KsError.errSubsystemNotRunning;

			// Global Lock
			lock (_api.CmdMemory)
			{
				// Acquire Global Mutex
				if (!_api.CmdMutex.WaitOne(1000))
					return KsError.errLinkBusy;

				// The record below mirrors the velocity PID command field for field, with the same
				// offsets and the same 0/1 flag encoding; only the function code at offset 0
				// differs.
				try
				{
					// Compose Message in Memory
					byte[] MyBytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisTorquePid);
					byte[] ZeroBytes = new byte[_api.APISMemSize];

					// Clear outbound and Set Command
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(ZeroBytes, 0, _api.APISMemSize);
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					// Copy to Memory

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(12, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KP);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(20, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KI);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(28, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KILimitPercent);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(36, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KD);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(44, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KV);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(52, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KAA);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(60, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KAD);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(68, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.KJ);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(76, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.ReducedGainsDelay);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(84, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.RgFactor);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(92, SeekOrigin.Begin);
					int KIStoppedOnly = 0;
					if(Settings.KIStoppedOnly)
						KIStoppedOnly = 1;
					MyBytes = BitConverter.GetBytes(KIStoppedOnly);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(96, SeekOrigin.Begin);
					int KDUseSecondEncoder = 0;
					if (Settings.KDUseSecondEncoder)
						KDUseSecondEncoder = 1;
					MyBytes = BitConverter.GetBytes(KDUseSecondEncoder);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(100, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.MinimumOutput);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(108, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Settings.MaximumOutput);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					// Raise Request Event to API
					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();

					// Wait for Ack Event from API
					if (!_api.CmdAckEvt.WaitOne(10000))
					{
						// Release Global Mutex
						_api.CmdMutex.ReleaseMutex();

						return KsError.errTimeout;
					}

					// Retrieve Results
					_api.CmdMemory.Seek(4, SeekOrigin.Begin);
					// The status word lands in the first four bytes of the buffer left from
					// MaximumOutput; the rest of that buffer is ignored.
					_api.CmdMemory.Read(MyBytes, 0, 4);
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					// Release Global Mutex
					_api.CmdMutex.ReleaseMutex();

					return (KsError)BitConverter.ToInt32(MyBytes, 0);
				}
				catch
				{
					// Release Global Mutex
					_api.CmdMutex.ReleaseMutex();

					return KsError.errFailed;
				}
			}
		}

		// Offset Axis Position
        public KsCommandStatus SetAxisPositionOffset(int Index, double Position, bool Relative, McExecutionMode ExecutionMode)
        {
            // Check Subsystem is Running
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Global Lock
            lock (_api.CmdMemory)
            {
                // Acquire Global Mutex
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                // Arguments here are packed without padding: Index at 8, Position in the 8 bytes
                // at 12, the Relative flag at 20 and ExecutionMode at 24. The reply is read as a
                // KsCommandStatus starting at offset 28.
                try
                {
                    // Compose Message in Memory
                    byte[] MyBytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisPositionOffset);
                    byte[] ZeroBytes = new byte[_api.APISMemSize];

                    // Clear outbound and Set Command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    // Copy to Memory

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    MyBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    MyBytes = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    // Relative is sent as int 1 or 0. For example, a relative offset of 2.5 writes
                    // the double 2.5 at bytes 12 to 19 and the int 1 at bytes 20 to 23.
                    int iRelative = 0;
                    if (Relative)
                        iRelative = 1;
                    MyBytes = BitConverter.GetBytes(iRelative);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    // ExecutionMode is sent as its underlying int value, so renumbering that enum
                    // changes what the receiver is asked to do.
                    MyBytes = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Raise Request Event to API
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for Ack Event from API
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Release Global Mutex
                        _api.CmdMutex.ReleaseMutex();

                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Retrieve Results
                    KsCommandStatus result = new KsCommandStatus(_api.CmdMemory, 28);

                    // Release Global Mutex
                    _api.CmdMutex.ReleaseMutex();

                    // The status was built from offset 28 while the mutex was still held. After
                    // the release, another caller may zero and rewrite the area, so it is not read
                    // again here.
                    return result;
                }
                catch
                {
                    // Release Global Mutex
                    _api.CmdMutex.ReleaseMutex();

                    // On an exception the caller gets a KsCommandStatus carrying only errFailed.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        // Get Axis Parameter
        public KsReturn<double> GetAxisParameter(int Index, McAxisParameter ParameterNumber)
        {
			// Check Subsystem is Running
			if (!_api.SubsystemIsRunning().Value)
				return new KsReturn<double>(KsError.errSubsystemNotRunning);

			// Global Lock
			lock (_api.CmdMemory)
			{
				// Acquire Global Mutex
				if (!_api.CmdMutex.WaitOne(1000))
					return new KsReturn<double>(KsError.errLinkBusy);

				// The request carries only the axis index at 8 and the parameter number at 12. The
				// reply puts the value in the 8 bytes at offset 16 and the error code at offset 4.
				try
				{
					// Compose Message in Memory
					byte[] MyBytes = BitConverter.GetBytes((int)KsFunctions.fctGetAxisParameter);
					byte[] ZeroBytes = new byte[_api.APISMemSize];

					// Clear outbound and Set Command
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(ZeroBytes, 0, _api.APISMemSize);
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					// Copy to Memory

					_api.CmdMemory.Seek(8, SeekOrigin.Begin);
					MyBytes = BitConverter.GetBytes(Index);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(12, SeekOrigin.Begin);
					// ParameterNumber is sent as its enum's int value.
					MyBytes = BitConverter.GetBytes((int)ParameterNumber);
					_api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					// Raise Request Event to API
					_api.CmdAckEvt.WaitOne(0);
					_api.CmdReqEvt.Set();

					// Wait for Ack Event from API
					if (!_api.CmdAckEvt.WaitOne(10000))
					{
						// Release Global Mutex
						_api.CmdMutex.ReleaseMutex();

						return new KsReturn<double>(KsError.errTimeout);
					}

					// Retrieve Results
					_api.CmdMemory.Seek(16, SeekOrigin.Begin);
					// A fresh eight-byte buffer is needed because MyBytes currently holds only the
					// four bytes of ParameterNumber, too short for a double.
					MyBytes = new byte[8];
					_api.CmdMemory.Read(MyBytes, 0, 8);
					// The value and the error are read separately, so a nonzero error still comes
					// back with whatever double sits at offset 16. Because the area was zeroed
					// before the request, that value is 0.0 if the receiver wrote nothing there.
					_api.CmdMemory.Seek(4, SeekOrigin.Begin);
					byte[] ErrorBytes = new byte[4];
					_api.CmdMemory.Read(ErrorBytes, 0, 4);
					_api.CmdMemory.Seek(0, SeekOrigin.Begin);

					// Release Global Mutex
					_api.CmdMutex.ReleaseMutex();

					// Both conversions use the local copies taken while the mutex was held, so
					// they are unaffected by other callers after the release.
					return new KsReturn<double>((KsError)BitConverter.ToInt32(ErrorBytes, 0), BitConverter.ToDouble(MyBytes, 0));
				}
				catch
				{
					// Release Global Mutex
					_api.CmdMutex.ReleaseMutex();

					return new KsReturn<double>(KsError.errFailed);
				}
			}
        }

        // Set Axis Parameter
        public KsCommandStatus SetAxisParameter(int Index, McAxisParameter ParameterNumber, double Value, McExecutionMode ExecutionMode)
        {
            // Check Subsystem is Running
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Global Lock
            lock (_api.CmdMemory)
            {
                // Acquire Global Mutex
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                // Request layout: Index at 8, ParameterNumber at 12, the new Value in the 8 bytes
                // at 16, and ExecutionMode at 24. As in SetAxisPositionOffset, the status comes
                // back from offset 28.
                try
                {
                    // Compose Message in Memory
                    byte[] MyBytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisParameter);
                    byte[] ZeroBytes = new byte[_api.APISMemSize];

                    // Clear outbound and Set Command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    // Copy to Memory

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    MyBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    MyBytes = BitConverter.GetBytes((int)ParameterNumber);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    // Value occupies bytes 16 to 23, the same span from which GetAxisParameter
                    // reads its result. For example, asking for parameter 5 to become 100.0 writes
                    // the int 5 at offset 12 and the double 100.0 at offset 16.
                    MyBytes = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    // The int at offset 24 is the mode's enum value, placed right after the 8-byte
                    // Value.
                    MyBytes = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Raise Request Event to API
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for Ack Event from API
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Release Global Mutex
                        _api.CmdMutex.ReleaseMutex();

                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Retrieve Results
                    KsCommandStatus result = new KsCommandStatus(_api.CmdMemory, 28);

                    // Release Global Mutex
                    _api.CmdMutex.ReleaseMutex();

                    return result;
                }
                catch
                {
                    // Release Global Mutex
                    _api.CmdMutex.ReleaseMutex();

                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

		// Get Axis Position
		public KsReturn<double> GetAxisPosition(int Index, McSource Source)
        {
            // Check Subsystem is Running
            if (!_api.SubsystemIsRunning().Value)
                return new KsReturn<double>(KsError.errSubsystemNotRunning);

            // Global Lock
            lock (_api.CmdMemory)
            {
                // Acquire Global Mutex
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<double>(KsError.errLinkBusy);

                // Same shape as GetAxisParameter: Index at 8, Source as an int at 12, and the
                // reply read as a double from offset 16 with its error code from offset 4.
                try
                {
                    // Compose Message in Memory
                    byte[] MyBytes = BitConverter.GetBytes((int)KsFunctions.fctGetAxisPosition);
                    byte[] ZeroBytes = new byte[_api.APISMemSize];

                    // Clear outbound and Set Command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    // Copy to Memory

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    MyBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Source is passed to the receiver as its enum's int value, unchanged.
                    MyBytes = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Raise Request Event to API
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for Ack Event from API
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Release Global Mutex
                        _api.CmdMutex.ReleaseMutex();

                        return new KsReturn<double>(KsError.errTimeout);
                    }

                    // Retrieve Results
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    // A new eight-byte buffer replaces MyBytes, which at this point holds only the
                    // four bytes written for Source.
                    MyBytes = new byte[8];
                    _api.CmdMemory.Read(MyBytes, 0, 8);
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] ErrorBytes = new byte[4];
                    _api.CmdMemory.Read(ErrorBytes, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Release Global Mutex
                    _api.CmdMutex.ReleaseMutex();

                    // The error and position are decoded independently, so callers must check the
                    // error before trusting the position.
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(ErrorBytes, 0), BitConverter.ToDouble(MyBytes, 0));
                }
                catch
                {
                    // Release Global Mutex
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<double>(KsError.errFailed);
                }
            }
        }

        // Set Axis Position
        public KsError SetAxisPosition(int Index, double Position)
        {
            // Check Subsystem is Running
            if (!_api.SubsystemIsRunning().Value)
                return KsError.errSubsystemNotRunning;

            // Global Lock
            lock (_api.CmdMemory)
            {
                // Acquire Global Mutex
                if (!_api.CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                // Sends the index at 8 and the new position as 8 bytes at 12. Only the error code
                // from offset 4 is returned, without the ExecutionMode argument or KsCommandStatus
                // reply that SetAxisPositionOffset uses.
                try
                {
                    // Compose Message in Memory
                    byte[] MyBytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisPosition);
                    byte[] ZeroBytes = new byte[_api.APISMemSize];

                    // Clear outbound and Set Command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    // Copy to Memory

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    MyBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Unlike SetAxisPositionOffset, there is no relative flag, so the value at
                    // offset 12 is passed as given.
                    MyBytes = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(MyBytes, 0, MyBytes.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Raise Request Event to API
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for Ack Event from API
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Release Global Mutex
                        _api.CmdMutex.ReleaseMutex();

                        return KsError.errTimeout;
                    }

                    // Retrieve Results
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // MyBytes here is the eight-byte Position buffer. Its first four bytes receive
                    // the status word and the remaining four are not used.
                    _api.CmdMemory.Read(MyBytes, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Release Global Mutex
                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(MyBytes, 0);
                }
                catch
                {
                    // Release Global Mutex
                    _api.CmdMutex.ReleaseMutex();

                    // errFailed does not say which step threw. A failure while writing arguments
                    // and one while reading the reply look the same to the caller.
                    return KsError.errFailed;
                }
            }
        }
	}
}
