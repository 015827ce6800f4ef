/*
 * Sends mailbox requests (Eoe IP settings, Foe file transfers, Soe parameter reads and writes, Voe
 * writes, SDO object reads) to a separate service through the shared command area CmdMemory, and
 * returns its status. Each working method follows the same order: check arguments and
 * SubsystemIsRunningInt, lock CmdMemory, take CmdMutex within 1 s, clear APISMemSize bytes, write
 * the command code at offset 0 and the parameters at fixed offsets, set CmdReqEvt, wait up to 10 s
 * for CmdAckEvt, then read the status (and data, for reads) from fixed offsets before releasing
 * the mutex. Because CmdMemory, CmdMutex, CmdReqEvt and CmdAckEvt are shared by every method, only
 * one request is in the area at a time. The two Buffer variants of Foe return
 * errFeatureUnavailable at once.
 */
using System;
using System.ServiceModel;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using System.Text;

namespace RennoLix.KINGSTAR.Local.Api
{
    #region KsData

    public partial class Api : IApi, IApiInternal
    {
        /// <summary>
        /// Request layout: command at 0, slave id at 8, MAC in 12..17, IP in 20..23, subnet in
        /// 24..27, gateway in 28..31, DNS in 32..35, DNS name from 92. The status comes back at 36.
        /// </summary>
        public KsCommandStatus EoeSetSlaveEoeIp(int SlaveId, Byte[] Mac, Byte[] Ip, Byte[] Subnet, Byte[] Gateway, Byte[] Dns, String DnsName)
        { KsCommandStatus Result;
          // Null arrays are refused first, because the length test below reads each array's
          // Length. DnsName is not checked here; a null name is turned into an empty one further
          // down.
          if ((Mac == null) || (Ip == null) || (Subnet == null) || (Gateway == null) || (Dns == null))
                return new KsCommandStatus(KsError.errNullParameter);
            // The MAC must be exactly 6 bytes and each address exactly 4. Any other length is
            // refused before the mailbox is touched.
            if ((Mac.Length != 6) || (Ip.Length != 4) || (Subnet.Length != 4) || (Gateway.Length != 4) || (Dns.Length != 4)) 
                return new KsCommandStatus(KsError.errWrongParameter);
            // Checked before any lock is taken, so a stopped subsystem answers at once with
            // errSubsystemNotRunning instead of waiting up to 1 s on the mutex.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            // The monitor lock keeps other threads of this process from moving the stream position
            // of CmdMemory while this request is written, signalled and read back.
            lock (CmdMemory)
            {
                // If CmdMutex isn't obtained within 1000 ms the method returns errLinkBusy;
                // nothing was acquired, so nothing is released.
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                // Every return inside this block, including the catch, calls ReleaseMutex exactly
                // once before leaving.
                try
                {
                    // The command code is written as a 4-byte Int32 at offset 0; bytes 4..7 stay
                    // zero from the clearing step.
                    Byte[] Buffer = BitConverter.GetBytes((Int32)KsFunctions.fctEoeSetSlaveEoeIp);
                    // The whole area is cleared first, so gaps between fields and the bytes after
                    // each ASCII string read as zero; a string shorter than its slot is therefore
                    // followed by a zero byte.
                    Byte[] Different = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Different, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    // The slave id fills bytes 8..11 in the machine's byte order, as BitConverter
                    // produces it.
                    Buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Mac.Length is 6 here after the check above, so the MAC fills 12..17 and
                    // bytes 18..19 remain zero.
                    CmdMemory.Write(Mac, 0, Mac.Length);
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    CmdMemory.Write(Ip, 0, 4);
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    CmdMemory.Write(Subnet, 0, 4);
                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    CmdMemory.Write(Gateway, 0, 4);
                    CmdMemory.Seek(32, SeekOrigin.Begin);
                    CmdMemory.Write(Dns, 0, 4);
                    CmdMemory.Seek(92, SeekOrigin.Begin);
                    // A null name becomes empty, so no bytes are written at 92 and the slot stays
                    // all zero.
                    if (DnsName == null)
                        DnsName = "";
                    // ASCII encoding turns characters outside that range into '?', one byte per
                    // character. The name's length is not limited here.
                    Buffer = Encoding.ASCII.GetBytes(DnsName);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    // The position is returned to the start before the request is handed over.
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // A zero-timeout wait returns at once; it is done before raising the request
                    // so that the wait below answers this request.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // If no acknowledgement arrives within 10000 ms the mutex is released and
                    // errTimeout is returned; no status is read.
                    if (!CmdAckEvt.WaitOne(10000))
                    { CmdMutex.ReleaseMutex();
                      return new KsCommandStatus(KsError.errTimeout);
                    }
                    else
                    { Result = new KsCommandStatus(CmdMemory, 36);
                      CmdMutex.ReleaseMutex();
                      return Result;
                    }
                }
                catch
                {   
                    // Any exception from the stream or the events ends here; the mutex is released
                    // and the caller gets errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Returns errFeatureUnavailable without checking any argument or touching the command
        /// area.
        /// </summary>
        public KsCommandStatus FoeReadFileToBuffer(int SlaveId, Boolean BootState, String Name, UInt32 Password)
        { return new KsCommandStatus(KsError.errFeatureUnavailable);
        }
        /// <summary>
        /// Layout: command at 0, slave id at 8, boot flag at 12, name length at 16, password at 20,
        /// name from 80, file path from 336; status comes back at 24.
        /// </summary>
        public KsCommandStatus FoeReadFileToFile(int SlaveId, Boolean BootState, String Name, UInt32 Password, String File)
        { KsCommandStatus Result;
          // Both strings are required; no length check follows, and SlaveId and Password are
          // passed as given.
          if ((File == null) || (Name == null))
                return new KsCommandStatus(KsError.errNullParameter);
            if (!SubsystemIsRunningInt(false).Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    Byte[] Buffer = BitConverter.GetBytes((Int32)KsFunctions.fctFoeReadFileToFile);
                    Byte[] Different = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Different, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // BootState is sent as an Int32, 1 for true and 0 for false, in bytes 12..15.
                    Buffer = BitConverter.GetBytes(BootState ? 1 : 0);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The length is the name's character count, for example "fw.bin" gives 6 in
                    // bytes 16..19; the name itself is not followed by a length in its own slot.
                    Buffer = BitConverter.GetBytes(Name.Length);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    // The UInt32 password takes bytes 20..23, directly before the status offset
                    // 24.
                    Buffer = BitConverter.GetBytes(Password);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(80, SeekOrigin.Begin);
                    // The name slot runs from 80 up to 336, which is 256 bytes.
                    Buffer = Encoding.ASCII.GetBytes(Name);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(336, SeekOrigin.Begin);
                    Buffer = Encoding.ASCII.GetBytes(File);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    { CmdMutex.ReleaseMutex();
                      return new KsCommandStatus(KsError.errTimeout);
                    }
                    else
                    { Result = new KsCommandStatus(CmdMemory, 24);
                      CmdMutex.ReleaseMutex();
                      return Result;
                    }
                }
                catch
                {   
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Returns errFeatureUnavailable without checking any argument or touching the command
        /// area.
        /// </summary>
        public KsCommandStatus FoeWriteFileFromBuffer(int SlaveId, Boolean BootState, String Name, UInt32 Password, Byte[] Buffer)
        { return new KsCommandStatus(KsError.errFeatureUnavailable);
        }
        /// <summary>
        /// Same layout and offsets as FoeReadFileToFile, with status at 24; only the command code
        /// written at offset 0 differs.
        /// </summary>
        public KsCommandStatus FoeWriteFileFromFile(int SlaveId, Boolean BootState, String Name, UInt32 Password, String File)
        { KsCommandStatus Result;
          if ((File == null) || (Name == null))
                return new KsCommandStatus(KsError.errNullParameter);
            if (!SubsystemIsRunningInt(false).Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    Byte[] Buffer = BitConverter.GetBytes((Int32)KsFunctions.fctFoeWriteFileFromFile);
                    Byte[] Different = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Different, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(BootState ? 1 : 0);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Name.Length);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Password);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(80, SeekOrigin.Begin);
                    Buffer = Encoding.ASCII.GetBytes(Name);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(336, SeekOrigin.Begin);
                    Buffer = Encoding.ASCII.GetBytes(File);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    { CmdMutex.ReleaseMutex();
                      return new KsCommandStatus(KsError.errTimeout);
                    }
                    else
                    { Result = new KsCommandStatus(CmdMemory, 24);
                      CmdMutex.ReleaseMutex();
                      return Result;
                    }
                }
                catch
                {   
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Layout: command at 0, slave id at 8, drive number at 12, element flags at 16, Idn at 20,
        /// requested length at 24; status comes back at 28 and the data at 84.
        /// </summary>
        public KsCommandStatus<Byte[]> SoeReadSsc(int SlaveId, Byte DriveNo, Byte ElementFlags, UInt16 Idn, int Length)
        { KsCommandStatus<Byte[]> Result;
            if (!SubsystemIsRunningInt(false).Value)
                return new KsCommandStatus<Byte[]>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus<Byte[]>(KsError.errLinkBusy);
                try
                {
                    Byte[] Buffer = BitConverter.GetBytes((Int32)KsFunctions.fctSoeReadSsc);
                    Byte[] Different = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Different, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // DriveNo is widened to Int16, so it takes two bytes at 12..13 and 14..15 stay
                    // zero.
                    Buffer = BitConverter.GetBytes((Int16)DriveNo);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // ElementFlags likewise takes two bytes at 16..17.
                    Buffer = BitConverter.GetBytes((Int16)ElementFlags);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    // The UInt16 Idn takes two bytes at 20..21.
                    Buffer = BitConverter.GetBytes(Idn);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // Length is not range-checked in this method, unlike ReadIOSdoObject. A
                    // negative value still goes out with the request, and the array allocation
                    // after the acknowledgement then throws, which the catch turns into errFailed.
                    Buffer = BitConverter.GetBytes(Length);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    { CmdMutex.ReleaseMutex();
                      return new KsCommandStatus<Byte[]>(KsError.errTimeout);
                    }
                    else
                    { Result = new KsCommandStatus<Byte[]>(CmdMemory, 28);
                      // On success exactly Length bytes are copied from offset 84; with Length 8
                      // that is bytes 84..91, whatever the other side filled.
                      if (Result.Done)
                      { CmdMemory.Seek(84, SeekOrigin.Begin);
                        Result.Value = new Byte[Length];
                        CmdMemory.Read(Result.Value, 0, Length);
                      }
                      else
                      { Result.Value = new Byte[Length];
                        Result.ValueLength = Length;
                      }
                      CmdMutex.ReleaseMutex();
                      return Result;
                    }
                }
                catch
                {   
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<Byte[]>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Same header layout as SoeReadSsc, with Value.Length at 24 and the bytes of Value from
        /// 84; status comes back at 28.
        /// </summary>
        public KsCommandStatus SoeWriteSsc(int SlaveId, Byte DriveNo, Byte ElementFlags, UInt16 Idn, Byte[] Value)
        { KsCommandStatus Result;
          if (!SubsystemIsRunningInt(false).Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    Byte[] Buffer = BitConverter.GetBytes((Int32)KsFunctions.fctSoeWriteSsc);
                    Byte[] Different = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Different, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int16)DriveNo);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int16)ElementFlags);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Idn);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    // The whole array is written from 84 with no upper bound checked here.
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    { CmdMutex.ReleaseMutex();
                      return new KsCommandStatus(KsError.errTimeout);
                    }
                    else
                    { Result = new KsCommandStatus(CmdMemory, 28);
                      CmdMutex.ReleaseMutex();
                      return Result;
                    }
                }
                catch
                {   
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Layout: command at 0, slave id at 8, vendor id at 12, vendor type at 16, data length at
        /// 20, data from 80; status comes back at 24.
        /// </summary>
        public KsCommandStatus VoeWrite(int SlaveId, uint VendorId, UInt16 VendorType, byte[] Data)
        { KsCommandStatus Result;
          // Unlike the Foe and Eoe methods, no argument is checked before the subsystem test.
          if (!SubsystemIsRunningInt(false).Value)
            return new KsCommandStatus(KsError.errSubsystemNotRunning);
          lock (CmdMemory)
            { if (!CmdMutex.WaitOne(1000))
                return new KsCommandStatus(KsError.errLinkBusy);
              try
                { Byte[] Buffer = BitConverter.GetBytes((Int32)KsFunctions.fctVoeWrite);
                  Byte[] Different = new Byte[APISMemSize];
                  CmdMemory.Seek(0, SeekOrigin.Begin);
                  CmdMemory.Write(Different, 0, APISMemSize);
                  CmdMemory.Seek(0, SeekOrigin.Begin);
                  CmdMemory.Write(Buffer, 0, Buffer.Length);
                  CmdMemory.Seek(8, SeekOrigin.Begin);
                  Buffer = BitConverter.GetBytes(SlaveId);
                  CmdMemory.Write(Buffer, 0, Buffer.Length);
                  CmdMemory.Seek(12, SeekOrigin.Begin);
                  // The uint vendor id takes four bytes at 12..15.
                  Buffer = BitConverter.GetBytes(VendorId);
                  CmdMemory.Write(Buffer, 0, Buffer.Length);
                  CmdMemory.Seek(16, SeekOrigin.Begin);
                  // The UInt16 vendor type takes two bytes at 16..17; 18..19 stay zero.
                  Buffer = BitConverter.GetBytes(VendorType);
                  CmdMemory.Write(Buffer, 0, Buffer.Length);
                  CmdMemory.Seek(20, SeekOrigin.Begin);
                  // The data length is the byte count of Data, written as an Int32 at 20..23, just
                  // before the status offset.
                  Buffer = BitConverter.GetBytes(Data.Length);
                  CmdMemory.Write(Buffer, 0, Buffer.Length);
                  CmdMemory.Seek(80, SeekOrigin.Begin);
                  CmdMemory.Write(Data, 0, Data.Length);
                  CmdMemory.Seek(0, SeekOrigin.Begin);
                  CmdAckEvt.WaitOne(0);
                  CmdReqEvt.Set();
                if (!CmdAckEvt.WaitOne(10000))
                    { CmdMutex.ReleaseMutex();
                      return new KsCommandStatus(KsError.errTimeout);
                    }
                else
                    { Result = new KsCommandStatus(CmdMemory, 24);
                      CmdMutex.ReleaseMutex();
                      return Result;
                    }
                }
              catch
                { CmdMutex.ReleaseMutex();
                  return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Layout: command at 0, Index at 8, ObIndex at 12, ObSubIndex at 16, complete-access flag
        /// at 20, length at 24; status comes back at 28 and the data at 84.
        /// </summary>
        public KsCommandStatus<Byte[]> ReadIOSdoObject(Int32 Index, Int32 ObIndex, Int32 ObSubIndex, Boolean CompleteAccess, Int32 Length)
        { KsCommandStatus<Byte[]> Result;
          if (!SubsystemIsRunningInt(false).Value)
                return new KsCommandStatus<Byte[]>(KsError.errSubsystemNotRunning);
            // A zero or negative length is refused before any lock is taken, so the allocations
            // after the acknowledgement always get a positive size.
            if (Length <= 0)
                return new KsCommandStatus<Byte[]>(KsError.errWrongParameter);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus<Byte[]>(KsError.errLinkBusy);
                try
                {
                    Byte[] Buffer = BitConverter.GetBytes((Int32)KsFunctions.fctReadIOSdoObject);
                    Byte[] Different = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Different, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Index occupies offset 8, the slot the other requests use for the slave id.
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    // The flag goes out as a full Int32, 1 when CompleteAccess is set and 0
                    // otherwise.
                    Int32 MemoryCompleteAccess = 0;
                    if (CompleteAccess)
                        MemoryCompleteAccess = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(MemoryCompleteAccess);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Length);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    { CmdMutex.ReleaseMutex();
                      return new KsCommandStatus<Byte[]>(KsError.errTimeout);
                    }
                    else
                    { Result = new KsCommandStatus<Byte[]>(CmdMemory, 28);
                      // As in SoeReadSsc, success copies Length bytes from 84; with Length 2 that
                      // is bytes 84 and 85.
                      if (Result.Done)
                      { CmdMemory.Seek(84, SeekOrigin.Begin);
                        Result.Value = new Byte[Length];
                        CmdMemory.Read(Result.Value, 0, Length);
                      }
                      else
                      { Result.Value = new Byte[Length];
                        Result.ValueLength = Length;
                      }
                      CmdMutex.ReleaseMutex();
                      return Result;
                    }
                }
                catch
                {   
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<Byte[]>(KsError.errFailed);
                }
            }
        } 
    }
    #endregion
}
