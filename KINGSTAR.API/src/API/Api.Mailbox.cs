/*
 * Sends parameterised requests for the EoE, FoE, SoE, VoE, IO module SDO and axis SDO commands to
 * another party through one shared block, CmdMemory, and returns the reply status. Every command
 * method follows the same order: it checks its arguments and SubsystemIsRunningInt, locks
 * CmdMemory, then waits up to 1000 ms on CmdMutex. Next it zeroes APISMemSize bytes, writes a
 * KsFunctions code at offset 0 and parameters at fixed offsets from 8, resets CmdAckEvt, sets
 * CmdReqEvt and waits up to 10000 ms for the acknowledgement. A KsCommandStatus is then built from
 * CmdMemory at a per-command offset, read methods copy reply bytes out of the block, and CmdMutex
 * is released on every path that acquired it. The two buffer-based FoE methods skip all of this
 * and only return an error status.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
	public partial class Api : IApi
	{
		//
		// EoE
		//

		public KsCommandStatus EoeSetSlaveEoeIp(int SlaveId, byte[] Mac, byte[] Ip, byte[] Subnet, byte[] Gateway, byte[] Dns, string DnsName)
		{
			// Builds one EoE IP request for a slave. The layout is: SlaveId at 8, Mac at 12, Ip at
			// 20, Subnet at 24, Gateway at 28, Dns at 32 and the DnsName text at 92.
			KsCommandStatus cmdStat;
			// Argument checks come before the running check, so a null array gives
			// errNullParameter even when the subsystem is stopped.
			if (Mac == null || Ip == null || Subnet == null || Gateway == null || Dns == null)
			{
				cmdStat = new KsCommandStatus(KsError.errNullParameter);
				return cmdStat;
			}
			// Each address is copied with its own length, so a wrong size would shift or spill
			// into the next field. For example, a 5-byte Ip would leave byte 23 zero, and a 5-byte
			// Mac gives errWrongParameter.
			if (Mac.Length != 6 || Ip.Length != 4 || Subnet.Length != 4 || Gateway.Length != 4 || Dns.Length != 4)
			{
				cmdStat = new KsCommandStatus(KsError.errWrongParameter);
				return cmdStat;
			}

			// When the subsystem is not running, the method returns before taking the lock or
			// touching CmdMemory.
			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus(KsError.errSubsystemNotRunning);
				return cmdStat;
			}

			// The lock keeps threads of this process apart on CmdMemory. CmdMutex is also waited
			// on for at most 1000 ms, and on timeout errLinkBusy is returned with nothing written.
			// No release follows that path because the mutex was never acquired.
			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctEoeSetSlaveEoeIp);
					// Zeroing the whole block first makes every byte this command does not write
					// read as zero. That covers bytes 4 to 7, the gaps between fields and the
					// bytes after a string.
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)SlaveId);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					CmdMemory.Write(Mac, 0, Mac.Length);
					// Mac was checked to be exactly 6 bytes, so it fills offsets 12 to 17. Bytes 18
					// and 19 stay zero from the clear, and the Ip field starts at 20.
					CmdMemory.Seek(20, SeekOrigin.Begin);
					CmdMemory.Write(Ip, 0, Ip.Length);
					CmdMemory.Seek(24, SeekOrigin.Begin);
					CmdMemory.Write(Subnet, 0, Subnet.Length);
					CmdMemory.Seek(28, SeekOrigin.Begin);
					CmdMemory.Write(Gateway, 0, Gateway.Length);
					CmdMemory.Seek(32, SeekOrigin.Begin);
					CmdMemory.Write(Dns, 0, Dns.Length);
					// No length and no terminator are written for DnsName, so the zero bytes left
					// by the clear are what end it. A null DnsName becomes empty and writes
					// nothing at 92.
					CmdMemory.Seek(92, SeekOrigin.Begin);
					if (DnsName == null)
					{
						DnsName = "";
					}
					// Encoding.ASCII gives one byte per character and turns any non-ASCII
					// character into '?'.
					bCommand = System.Text.Encoding.ASCII.GetBytes(DnsName);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					// Rewinds the stream before the other side is signalled, so later reads
					// through the stream start at the beginning.
					CmdMemory.Seek(0, SeekOrigin.Begin);
					// Resetting the acknowledgement before raising the request means a signal left
					// over from an earlier command cannot satisfy this wait.
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					// The mutex is released inside this branch because the early return skips the
					// release after the status is built.
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus(KsError.errTimeout);
						return cmdStat;
					}
					// Status offset 36 is the first byte after the Dns field, which covers bytes
					// 32 to 35.
					cmdStat = new KsCommandStatus(CmdMemory, 36);
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					// Any exception after the mutex was taken releases it here and is reported
					// only as errFailed. The exception itself is discarded.
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus(KsError.errFailed);
					return cmdStat;
				}
			}
			// This is reached only on the success path, after the mutex has already been released
			// inside the try.
			return cmdStat;
		}

		//
		// FoE
		//

		public KsCommandStatus FoeReadFileToBuffer(int SlaveId, bool BootState, string Name, UInt32 Password)
		{
			// Returns errWrongEnvironment on every call, with no argument check, no subsystem
			// check and no access to CmdMemory.
			KsCommandStatus cmdStat;
			cmdStat = new KsCommandStatus(KsError.errWrongEnvironment);
			return cmdStat;
		}

		public KsCommandStatus FoeReadFileToFile(int SlaveId, bool BootState, string Name, UInt32 Password, string File)
		{
			// Sends a file read request. The layout is: SlaveId at 8, BootState as Int32 1 or 0 at
			// 12, the Name length at 16, Password at 20, Name as ASCII at 80 and the File path as
			// ASCII at 336.
			KsCommandStatus cmdStat;
			if (File == null || Name == null)
			{
				cmdStat = new KsCommandStatus(KsError.errNullParameter);
				return cmdStat;
			}

			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus(KsError.errSubsystemNotRunning);
				return cmdStat;
			}

			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctFoeReadFileToFile);
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)SlaveId);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)(BootState ? 1 : 0));
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					// Name.Length counts characters, and ASCII encoding yields one byte per
					// character, so this count equals the number of bytes written at 80.
					bCommand = BitConverter.GetBytes((Int32)Name.Length);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(20, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((UInt32)Password);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(80, SeekOrigin.Begin);
					bCommand = System.Text.Encoding.ASCII.GetBytes(Name);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					// 256 + 80 = 336, which leaves 256 bytes for Name from 80 to 335. A longer
					// Name would run into the File area, and File itself carries no length field,
					// so zeroed bytes end it.
					CmdMemory.Seek(256 + 80, SeekOrigin.Begin);
					bCommand = System.Text.Encoding.ASCII.GetBytes(File);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus(KsError.errTimeout);
						return cmdStat;
					}
					// Status offset 24 directly follows the Password field at 20 to 23. This
					// differs from the EoE offset, so each command's offset must match its own
					// layout.
					cmdStat = new KsCommandStatus(CmdMemory, 24);
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus(KsError.errFailed);
					return cmdStat;
				}
			}
			return cmdStat;
		}

		public KsCommandStatus FoeWriteFileFromBuffer(int SlaveId, bool BootState, string Name, UInt32 Password, byte[] Buffer)
		{
			KsCommandStatus cmdStat;
			// Like the buffer-based read, this returns errWrongEnvironment on every call and never
			// uses Buffer or the shared block.
			cmdStat = new KsCommandStatus(KsError.errWrongEnvironment);
			return cmdStat;
		}

		public KsCommandStatus FoeWriteFileFromFile(int SlaveId, bool BootState, string Name, UInt32 Password, string File)
		{
			// Uses the same layout, offsets and status position as FoeReadFileToFile, and only the
			// function code at 0 differs. A change to one layout must be made to both.
			KsCommandStatus cmdStat;
			if (File == null || Name == null)
			{
				cmdStat = new KsCommandStatus(KsError.errNullParameter);
				return cmdStat;
			}

			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus(KsError.errSubsystemNotRunning);
				return cmdStat;
			}

			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctFoeWriteFileFromFile);
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)SlaveId);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)(BootState ? 1 : 0));
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)Name.Length);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(20, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((UInt32)Password);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(80, SeekOrigin.Begin);
					bCommand = System.Text.Encoding.ASCII.GetBytes(Name);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(256 + 80, SeekOrigin.Begin);
					bCommand = System.Text.Encoding.ASCII.GetBytes(File);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus(KsError.errTimeout);
						return cmdStat;
					}
					cmdStat = new KsCommandStatus(CmdMemory, 24);
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus(KsError.errFailed);
					return cmdStat;
				}
			}
			return cmdStat;
		}
		//
		// SoE
		//
		public KsCommandStatus<byte[]> SoeReadSsc(int SlaveId, byte DriveNo, byte ElementFlags, UInt16 Idn, int Length)
		{
			// Reads a parameter from a drive into a byte array. Length is sent at 24 and also sets
			// the size of the returned array, and no null or range check is made on it before the
			// request.
			KsCommandStatus<byte[]> cmdStat;
			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);
				return cmdStat;
			}

			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus<byte[]>(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctSoeReadSsc);
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)SlaveId);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					// DriveNo is widened to Int16, so only 2 bytes are written at 12 and bytes 14
					// and 15 stay zero. ElementFlags at 16 is handled the same way.
					bCommand = BitConverter.GetBytes((Int16)DriveNo);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int16)ElementFlags);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(20, SeekOrigin.Begin);
					// Idn is already UInt16, so it occupies bytes 20 and 21 only.
					bCommand = BitConverter.GetBytes(Idn);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(24, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)Length);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus<byte[]>(KsError.errTimeout);
						return cmdStat;
					}
					// The status is read at 28, the first byte after the Length field at 24 to 27.
					cmdStat = new KsCommandStatus<byte[]>(CmdMemory, 28);
					if (cmdStat.Done)
					{
						// Exactly Length bytes are copied from 84, whatever the reply held. For
						// example, Length 4 copies bytes 84 to 87.
						CmdMemory.Seek(84, SeekOrigin.Begin);
						// A negative Length makes this allocation throw inside the try, which is
						// reported as errFailed after the acknowledgement was received. A Length
						// of 0 yields an empty array.
						cmdStat.Value = new byte[Length];
						CmdMemory.Read(cmdStat.Value, 0, Length);
					}
					else
					{
						// On a failed status the caller still gets a zero-filled array of the
						// requested size, with ValueLength set to match.
						cmdStat.Value = new byte[Length];
						cmdStat.ValueLength = Length;
					}
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus<byte[]>(KsError.errFailed);
					return cmdStat;
				}
			}
			return cmdStat;
		}


		public KsCommandStatus SoeWriteSsc(int SlaveId, byte DriveNo, byte ElementFlags, UInt16 Idn, byte[] Value)
		{
			// The header matches SoeReadSsc, with DriveNo and ElementFlags as 2-byte values at 12
			// and 16 and Idn at 20. Here the length at 24 comes from Value, and the bytes of Value
			// follow at 84.
			KsCommandStatus cmdStat;
			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus(KsError.errSubsystemNotRunning);
				return cmdStat;
			}

			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctSoeWriteSsc);
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)SlaveId);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int16)DriveNo);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int16)ElementFlags);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(20, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(Idn);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(24, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)Value.Length);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(84, SeekOrigin.Begin);
					CmdMemory.Write(Value, 0, Value.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus(KsError.errTimeout);
						return cmdStat;
					}
					// Status offset 28 matches SoeReadSsc, because both share the same header
					// ending at byte 27.
					cmdStat = new KsCommandStatus(CmdMemory, 28);
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus(KsError.errFailed);
					return cmdStat;
				}
			}

			return cmdStat;
		}

		//
		// VoE
		//
		public KsCommandStatus VoeWrite(int SlaveId, UInt32 VendorId, UInt16 VendorType, byte[] Data)
		{
			// Sends vendor data to a slave. The layout is: VendorId as 4 bytes at 12, VendorType
			// as 2 bytes at 16, the Data length at 20, the Data bytes at 80 and the status at 24.
			// These are the FoE offsets, not the SoE ones.
			KsCommandStatus cmdStat;
			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus(KsError.errSubsystemNotRunning);
				return cmdStat;
			}

			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctVoeWrite);
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)SlaveId);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(VendorId);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(VendorType);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(20, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)Data.Length);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(80, SeekOrigin.Begin);
					CmdMemory.Write(Data, 0, Data.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus(KsError.errTimeout);
						return cmdStat;
					}
					cmdStat = new KsCommandStatus(CmdMemory, 24);
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus(KsError.errFailed);
					return cmdStat;
				}
			}

			return cmdStat;
		}

		//
		// IO Module SDO
		//
		public KsCommandStatus<byte[]> ReadIOSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
		{
			// Reads an object from the IO module at Index, with Index written at 8 where other
			// commands put SlaveId. A Length of zero or less is rejected with errWrongParameter
			// after the running check and before the lock.
			KsCommandStatus<byte[]> cmdStat;
			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);
				return cmdStat;
			}
			if (Length <= 0)
			{
				cmdStat = new KsCommandStatus<byte[]>(KsError.errWrongParameter);
				return cmdStat;
			}

			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus<byte[]>(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctReadIOSdoObject);
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(Index);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)ObIndex);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)ObSubIndex);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					// CompleteAccess crosses the block as an Int32, with 1 for true and 0 for
					// false, at offset 20.
					Int32 btmp = 0;
					if (CompleteAccess) btmp = 1;
					CmdMemory.Seek(20, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(btmp);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(24, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(Length);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus<byte[]>(KsError.errTimeout);
						return cmdStat;
					}
					// The status is taken at 28, and on success Length bytes are copied from 84.
					// This is the same reply layout as SoeReadSsc.
					cmdStat = new KsCommandStatus<byte[]>(CmdMemory, 28);
					if (cmdStat.Done)
					{
						CmdMemory.Seek(84, SeekOrigin.Begin);
						cmdStat.Value = new byte[Length];
						CmdMemory.Read(cmdStat.Value, 0, Length);
					}
					else
					{
						// On a failed status this returns a zero-filled array of the requested
						// Length and sets ValueLength to it.
						cmdStat.Value = new byte[Length];
						cmdStat.ValueLength = Length;
					}
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus<byte[]>(KsError.errFailed);
					return cmdStat;
				}
			}
			return cmdStat;
		}

		public KsCommandStatus WriteIOSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
		{
			// Writes an object to the IO module at Index. A null Value gives errNullParameter,
			// while an empty array is accepted and sends a length of 0 with no payload.
			KsCommandStatus cmdStat;
			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus(KsError.errSubsystemNotRunning);
				return cmdStat;
			}
			if (Value == null)
			{
				cmdStat = new KsCommandStatus(KsError.errNullParameter);
				return cmdStat;
			}

			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctWriteIOSdoObject);
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(Index);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)ObIndex);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)ObSubIndex);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					Int32 btmp = 0;
					if (CompleteAccess) btmp = 1;
					CmdMemory.Seek(20, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(btmp);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(24, SeekOrigin.Begin);
					// The byte count goes at 24 and the bytes themselves at 84, the same offset
					// from which the read variant copies its reply.
					bCommand = BitConverter.GetBytes(Value.Length);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(84, SeekOrigin.Begin);
					CmdMemory.Write(Value, 0, Value.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus(KsError.errTimeout);
						return cmdStat;
					}
					cmdStat = new KsCommandStatus(CmdMemory, 28);
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus(KsError.errFailed);
					return cmdStat;
				}
			}

			return cmdStat;
		}

		//
		// Axis SDO
		//
		public KsCommandStatus<byte[]> ReadAxisSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
		{
			// Uses the same layout, checks and reply offsets as ReadIOSdoObject, and only the
			// function code at 0 differs.
			KsCommandStatus<byte[]> cmdStat;
			if (!SubsystemIsRunningInt(false).Value)
			{
				cmdStat = new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);
				return cmdStat;
			}
			if (Length <= 0)
			{
				cmdStat = new KsCommandStatus<byte[]>(KsError.errWrongParameter);
				return cmdStat;
			}

			lock (CmdMemory)
			{
				if (CmdMutex.WaitOne(1000) == false)
				{
					cmdStat = new KsCommandStatus<byte[]>(KsError.errLinkBusy);
					return cmdStat;
				}
				try
				{
					Byte[] bCommand = BitConverter.GetBytes((Int32)KsFunctions.fctReadAxisSdoObject);
					Byte[] memData = new Byte[APISMemSize];
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(memData, 0, APISMemSize);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(8, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(Index);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(12, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)ObIndex);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(16, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes((Int32)ObSubIndex);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					Int32 btmp = 0;
					if (CompleteAccess) btmp = 1;
					CmdMemory.Seek(20, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(btmp);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(24, SeekOrigin.Begin);
					bCommand = BitConverter.GetBytes(Length);
					CmdMemory.Write(bCommand, 0, bCommand.Length);
					CmdMemory.Seek(0, SeekOrigin.Begin);
					CmdAckEvt.Reset();
					CmdReqEvt.Set();
					if (CmdAckEvt.WaitOne(10000) == false)
					{
						CmdMutex.ReleaseMutex();
						cmdStat = new KsCommandStatus<byte[]>(KsError.errTimeout);
						return cmdStat;
					}
					cmdStat = new KsCommandStatus<byte[]>(CmdMemory, 28);
					if (cmdStat.Done)
					{
						CmdMemory.Seek(84, SeekOrigin.Begin);
						cmdStat.Value = new byte[Length];
						CmdMemory.Read(cmdStat.Value, 0, Length);
					}
					else
					{
						// On a failed status the array is zero-filled at the requested Length, and
						// ValueLength is not assigned in this branch.
						cmdStat.Value = new byte[Length];
					}
					CmdMutex.ReleaseMutex();
				}
				catch
				{
					CmdMutex.ReleaseMutex();
					cmdStat = new KsCommandStatus<byte[]>(KsError.errFailed);
					return cmdStat;
				}
			}
			// This return is reached only after a completed acknowledgement and the release of the
			// mutex.
			return cmdStat;
		}
	}

}
