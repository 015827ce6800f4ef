using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
	#region Status functions ...
	public partial class Api : IApi
    {
		#region GetCommandStatus 
		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<ushort> GetCommandStatus(KsCommandStatus<ushort> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<ushort>,
				e => BitConverter.ToUInt16(e, 0));

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<short> GetCommandStatus(KsCommandStatus<short> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<short>,
				e => BitConverter.ToInt16(e, 0));

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<uint> GetCommandStatus(KsCommandStatus<uint> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<uint>,
				e => BitConverter.ToUInt32(e, 0));

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<int> GetCommandStatus(KsCommandStatus<int> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<int>,
				e => BitConverter.ToInt32(e, 0));

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<ulong> GetCommandStatus(KsCommandStatus<ulong> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<ulong>,
				e => BitConverter.ToUInt64(e, 0));

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<long> GetCommandStatus(KsCommandStatus<long> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<long>,
				e => BitConverter.ToInt64(e, 0));

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<double> GetCommandStatus(KsCommandStatus<double> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<double>,
				e => BitConverter.ToDouble(e, 0));

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<byte[]> GetCommandStatus(KsCommandStatus<byte[]> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<byte[]>,
				e => e);

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<ushort[]> GetCommandStatus(KsCommandStatus<ushort[]> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<ushort[]>,
				e =>
				{
					// Sized from ValueLength, so every 16-bit word of the returned bytes is kept.
					// For example, ValueLength 6 gives three entries; an odd last byte is dropped.
					ushort[] i = new ushort[Status.ValueLength / 2];
					for (int i3 = 0; i3 < Status.ValueLength / 2; i3++)
					{
						// Each element takes two bytes, so element i3 starts at byte offset 2 *
						// i3.
						i[i3] = BitConverter.ToUInt16(e, 2 * i3);
					}
					return i;
				});

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<SdoObjectDescription> GetCommandStatus(KsCommandStatus<SdoObjectDescription> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<SdoObjectDescription>,
				e => new SdoObjectDescription(e));

		/// <summary>
		/// Obtains information about the status of a command. It can be used to wait for a command
		/// to complete.
		/// </summary>
		/// <param name="Status"> The status structure with enough room for the values of the specific command.</param>
		/// <returns>The command status.</returns>
		public KsCommandStatus<SdoEntryDescription> GetCommandStatus(KsCommandStatus<SdoEntryDescription> Status)
			=> GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<SdoEntryDescription>,
				e => new SdoEntryDescription(e));
        #endregion

        /// <summary>
        /// Queries many commands in one round trip. Entries that are not Busy are returned as the
        /// same objects that were passed in, unchanged.
        /// </summary>
        public KsReturn<KsCommandStatus<byte[]>[]> GetCommandsStatus(KsCommandStatus<byte[]>[] Statuses)
        {
            // Checked before taking any lock, so a stopped subsystem fails fast without touching
            // shared memory.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errSubsystemNotRunning);
            }
            // The lock serializes threads in this process on the shared stream position; CmdMutex
            // serializes access with other processes sharing the region.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errLinkBusy);
                }
                try
                {
                    // The null and empty checks run after the mutex is taken, so each early return
                    // must release it first.
                    if (Statuses == null)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errNullParameter);
                    }
                    if (Statuses.Length == 0)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errWrongParameter);
                    }
                    // The request code goes in the first four bytes; the real-time side reads it
                    // to select the batch status operation.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctGetCommandsStatus);
                    // Zeroing the whole region first keeps results from an earlier request out of
                    // fields this request leaves unset.
                    byte[] buffer = new byte[APISMemSize];
                    CmdMemory.Seek(0L, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, APISMemSize);
                    CmdMemory.Seek(0L, SeekOrigin.Begin);
                    CmdMemory.Write(bytes, 0, bytes.Length);
                    // The entry count is written at byte 8. On later passes the same Write stores
                    // ErrorId into the next entry's first slot, and the Handle written afterwards
                    // overwrites it.
                    CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Statuses.Length);
                    for (int i = 0; i < Statuses.Length; i++)
                    {
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        // Each entry takes 14 int slots starting at slot 3. For example, with
                        // IntLength 4, entry 1 starts at (3 + 14) * 4 = 68.
                        CmdMemory.Seek((3 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        // The Handle is eight bytes wide, so it fills slots 3 and 4 of the entry.
                        // Slots 5 and 6 are not written and stay zero.
                        bytes = BitConverter.GetBytes(Statuses[i].Handle);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((7 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Statuses[i].ValueLength);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((8 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        int flagValue = Statuses[i].Done ? 1 : 0;
                        bytes = BitConverter.GetBytes(flagValue);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((9 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Statuses[i].InSyncLatch);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((10 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        flagValue = (Statuses[i].InVelocity ? 1 : 0);
                        bytes = BitConverter.GetBytes(flagValue);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((11 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        flagValue = (Statuses[i].Busy ? 1 : 0);
                        bytes = BitConverter.GetBytes(flagValue);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((12 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        flagValue = (Statuses[i].Active ? 1 : 0);
                        bytes = BitConverter.GetBytes(flagValue);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((13 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        flagValue = (Statuses[i].CommandAborted ? 1 : 0);
                        bytes = BitConverter.GetBytes(flagValue);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((14 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        flagValue = (Statuses[i].Error ? 1 : 0);
                        bytes = BitConverter.GetBytes(flagValue);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                        CmdMemory.Seek((15 + 14 * i) * Const.IntLength, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes((int)Statuses[i].ErrorId);
                        CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    // The position is rewound before signalling, so the stream is not left
                    // mid-record for the next user.
                    CmdMemory.Seek(0L, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // The mutex stays held while the real-time side handles the request; it is
                    // released only after the acknowledgement or the timeout.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errTimeout);
                    }
                    // The result code is read from byte 4, right after the request code.
                    CmdMemory.Seek(4L, SeekOrigin.Begin);
                    // array still holds the last four-byte ErrorId buffer here, so it has room for
                    // the result.
                    CmdMemory.Read(bytes, 0, 4);
                    KsError ksError = (KsError)BitConverter.ToInt32(bytes, 0);
                    if (ksError != KsError.errNoError)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<KsCommandStatus<byte[]>[]>(ksError);
                    }
                    KsCommandStatus<byte[]>[] results = new KsCommandStatus<byte[]>[Statuses.Length];
                    for (int j = 0; j < Statuses.Length; j++)
                    {
                        // Only Busy entries are re-read from their slot block, because the
                        // real-time side is taken to update only those.
                        if (Statuses[j].Busy)
                        {
                            results[j] = new KsCommandStatus<byte[]>(CmdMemory, (3 + 14 * j) * Const.IntLength);
                            continue;
                        }
                        results[j] = Statuses[j];
                    }
                    for (int k = 0; k < Statuses.Length; k++)
                    {
                        if (!Statuses[k].Busy)
                        {
                            continue;
                        }
                        // For a buffer-type handle, ValueLength carries a size rather than a
                        // payload length. It is returned as a four-byte Value, and ValueLength
                        // becomes IntLength.
                        if (results[k].Handle == (ulong)KsType.KS_TYPE_BUFFER)
                        {
                            results[k].Value = BitConverter.GetBytes(results[k].ValueLength);
                            results[k].ValueLength = Const.IntLength;
                        }
                        else if (results[k].Done && results[k].ValueLength > 0 && Statuses[k].Busy && results[k].Handle >> 56 != 0)
                        {
                            results[k].Value = new byte[results[k].ValueLength];
                            // Payload data follows all status blocks, at two int slots per entry.
                            // So a payload is read only if it fits in eight bytes with IntLength
                            // 4; a longer one overlaps the next entry's area.
                            CmdMemory.Seek((3 + 14 * Statuses.Length + 2 * k) * Const.IntLength, SeekOrigin.Begin);
                            CmdMemory.Read(results[k].Value, 0, results[k].ValueLength);
                        }
                    }
                    // Every exit path releases the mutex exactly once; the catch below covers
                    // exceptions from stream I/O or status parsing.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<KsCommandStatus<byte[]>[]>(ksError, results);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errFailed);
                }
            }
        }
	}
	#endregion
}
