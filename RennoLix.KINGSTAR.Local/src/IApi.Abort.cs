/*
 * Sends an abort request for a running command through a shared memory area and reads back its
 * updated status. AbortCommandInternal checks that the subsystem runs, takes the CmdMemory lock
 * and then CmdMutex, and calls AbortCommandBase. AbortCommandBase writes the request fields at
 * fixed offsets, signals CmdReqEvt, waits for CmdAckEvt, and copies the reply fields into Status.
 * AbortCommandInternal then turns any returned payload into a typed Value and releases the mutex
 * on each path past the wait.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
	#region AbortCommand functions ...
	public partial class Api : IApi
	{
		#region AbortCommand(base)
		/// <summary>
		/// The caller must hold CmdMutex and the CmdMemory lock. This leaves the mutex held, and
		/// the caller releases it.
		/// </summary>
		private void AbortCommandBase(KsCommandStatus Status)
		{
			// Only a busy command can be aborted. Otherwise the status gets errWrongParameter and
			// nothing is sent.
			if (!Status.Busy)
			{
				Status.SetError(KsError.errWrongParameter);
				return;
			}
			byte[] val = BitConverter.GetBytes((int)KsFunctions.fctAbortCommand);
			// The whole shared area is zeroed first, so bytes left from an earlier request are not
			// read as fields of this one.
			byte[] zeros = new byte[APISMemSize];
			CmdMemory.Seek(0L, SeekOrigin.Begin);
			CmdMemory.Write(zeros, 0, APISMemSize);
			CmdMemory.Seek(0L, SeekOrigin.Begin);
			// The request layout puts the function code at 0, the handle at 8, ValueLength at 24,
			// the flags as 4-byte ints at 28 to 52, and the error id at 56.
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(8L, SeekOrigin.Begin);
			val = BitConverter.GetBytes(Status.Handle);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(24L, SeekOrigin.Begin);
			val = BitConverter.GetBytes(Status.ValueLength);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(28L, SeekOrigin.Begin);
			int value = Status.Done ? 1 : 0;
			val = BitConverter.GetBytes(value);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(32L, SeekOrigin.Begin);
			value = (Status.InSync ? 1 : 0);
			val = BitConverter.GetBytes(value);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(36L, SeekOrigin.Begin);
			value = (Status.InVelocity ? 1 : 0);
			val = BitConverter.GetBytes(value);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(40L, SeekOrigin.Begin);
			value = (Status.Busy ? 1 : 0);
			val = BitConverter.GetBytes(value);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(44L, SeekOrigin.Begin);
			value = (Status.Active ? 1 : 0);
			val = BitConverter.GetBytes(value);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(48L, SeekOrigin.Begin);
			value = (Status.CommandAborted ? 1 : 0);
			val = BitConverter.GetBytes(value);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(52L, SeekOrigin.Begin);
			value = (Status.Error ? 1 : 0);
			val = BitConverter.GetBytes(value);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(56L, SeekOrigin.Begin);
			val = BitConverter.GetBytes((int)Status.ErrorId);
			CmdMemory.Write(val, 0, val.Length);
			CmdMemory.Seek(0L, SeekOrigin.Begin);
			// A zero-timeout wait clears any acknowledge still set from before. That way the wait
			// below returns only for this request.
			CmdAckEvt.WaitOne(0);
			CmdReqEvt.Set();
			// On timeout the mutex stays held; the caller releases it.
			if (!CmdAckEvt.WaitOne(10000))
			{
				Status.SetError(KsError.errTimeout);
				return;
			}
			// The reply block starts at 64 and repeats the request layout shifted by 56 bytes. For
			// example, the handle moves from 8 to 64 and ValueLength from 24 to 80.
			val = new byte[8];
			CmdMemory.Seek(64L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 8);
			Status.Handle = BitConverter.ToUInt64(val, 0);
			CmdMemory.Seek(80L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.ValueLength = BitConverter.ToInt32(val, 0);
			CmdMemory.Seek(84L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.Done = (BitConverter.ToInt32(val, 0) == 1);
			CmdMemory.Seek(88L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.InSync = (BitConverter.ToInt32(val, 0) == 1);
			CmdMemory.Seek(92L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.InVelocity = (BitConverter.ToInt32(val, 0) == 1);
			CmdMemory.Seek(96L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.Busy = (BitConverter.ToInt32(val, 0) == 1);
			CmdMemory.Seek(100L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.Active = (BitConverter.ToInt32(val, 0) == 1);
			CmdMemory.Seek(104L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.CommandAborted = (BitConverter.ToInt32(val, 0) == 1);
			CmdMemory.Seek(108L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.Error = (BitConverter.ToInt32(val, 0) == 1);
			CmdMemory.Seek(112L, SeekOrigin.Begin);
			CmdMemory.Read(val, 0, 4);
			Status.ErrorId = (KsError)BitConverter.ToInt32(val, 0);
		}
		#endregion

		#region AbortCommand(internal)
		/// <summary>
		/// Aborts a busy command or reads the value of a completed command. If the KsCommandStatus object contains reference to
		/// data (Value.Length > 0) it is properly copied to var result.
		/// </summary>
		/// <param name="Status">The command status.</param>
		/// <param name="createStatus">Creates a failed status for an error.</param>
		/// <param name="getValue">Converts the raw bytes to the value of the specific status.</param>
		/// <returns>The aborted status.</returns>
		private KsCommandStatus<T> AbortCommandInternal<T>(KsCommandStatus<T> Status,
			Func<KsError, KsCommandStatus<T>> createStatus,
			Func<byte[], T> getValue)
		{
			// The running check comes before any locking, so a stopped subsystem fails at once
			// with errSubsystemNotRunning.
			if (!SubsystemIsRunningInt(false).Value)
			{
				return createStatus(KsError.errSubsystemNotRunning);
			}
			// The lock serializes threads in this process. CmdMutex, waited on for at most one
			// second, also guards the shared area.
			lock (CmdMemory)
			{
				if (!CmdMutex.WaitOne(1000))
				{
					return createStatus(KsError.errLinkBusy);
				}
				try
				{
					if (Status == null)
					{
						CmdMutex.ReleaseMutex();
						return createStatus(KsError.errNullParameter);
					}
					AbortCommandBase(Status);
					// With a KS_TYPE_BUFFER handle, ValueLength holds the value itself and not a
					// byte count. A byte[] status gets its four bytes and an int status gets the
					// number. Either way ValueLength becomes Const.IntLength, and other types keep
					// Value unchanged.
					if (Status.Handle == (ulong)KsType.KS_TYPE_BUFFER)
					{
						if (Status.GetType() == typeof(KsCommandStatus<byte[]>))
						{
							Status.Value = (T)Convert.ChangeType(BitConverter.GetBytes(Status.ValueLength), typeof(T));
							Status.ValueLength = Const.IntLength;
						}
						else if (Status.GetType() == typeof(KsCommandStatus<int>))
						{
							Status.Value = (T)Convert.ChangeType(Status.ValueLength, typeof(T));
							Status.ValueLength = Const.IntLength;
						}
					}
					else if (Status.Done && Status.Handle >> 56 != 0 &&
						Status.ValueLength > 0)
					{
						byte[] buffer = new byte[Status.ValueLength];
						// The payload starts at offset 120 and is ValueLength bytes long. getValue
						// then converts it to the status type.
						CmdMemory.Seek(120L, SeekOrigin.Begin);
						CmdMemory.Read(buffer, 0, Status.ValueLength);
						Status.Value = getValue(buffer);
					}
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					// Any exception releases the mutex and returns a new errFailed status instead
					// of the caller's Status.
					CmdMutex.ReleaseMutex();
					return createStatus(KsError.errFailed);
				}
			}
			return Status;
		}
		#endregion
	}
	#endregion
}
