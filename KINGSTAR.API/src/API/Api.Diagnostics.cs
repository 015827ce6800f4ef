/*
 * Reads and writes diagnostics through a shared command memory area that another component serves.
 * Each call follows the same handshake: take the local lock and the command mutex, clear the area,
 * write a function code at int 0 and the parameters from int 2 on, then set the request event and
 * wait for the acknowledge event. After the acknowledgement it reads results from fixed offsets
 * and the returned error code from int 1, then releases the mutex. Some methods do this inline
 * with explicit offsets; the rest go through LockExecute, passing lambdas that write parameters,
 * build the success result and map an error code.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
  public partial class Api : IApi
  {
    /// <summary>
    /// Fills Status, Diagnostics or both from one request, so both share the same snapshot. Either
    /// may be null, but not both. Returns errSubsystemNotRunning, errNullParameter, errLinkBusy or
    /// errTimeout before any read, errFailed on any exception after the mutex is held, and
    /// otherwise the error code the server wrote at int 1.
    /// </summary>
    public KsError GetStatusEx(SubsystemStatusEx Status, SubsystemDiagnostics Diagnostics)
    {
      if (!SubsystemIsRunningInt(false).Value)
        return KsError.errSubsystemNotRunning;

      if (Status == null && Diagnostics == null)
        return KsError.errNullParameter;

      // The lock keeps threads using this object from interleaving seeks and writes on CmdMemory.
      // The mutex guards the command area itself; waiting longer than one second gives
      // errLinkBusy.
      lock (CmdMemory)
      {
        try
        {
          if (!CmdMutex.WaitOne(1000))
            return KsError.errLinkBusy;
        }
        catch
        {
          // Any exception from the mutex wait is reported as a stopped subsystem, and the mutex is
          // not released because it was never acquired.
          return KsError.errSubsystemNotRunning;
        }

        try
        {
          byte[] tempFunc = BitConverter.GetBytes(65678);
          // The whole area is zeroed first so parameters or results left by an earlier command
          // cannot be read as part of this request.
          byte[] tempClearMem = new byte[APISMemSize];

          CmdMemory.Seek(0, SeekOrigin.Begin);
          CmdMemory.Write(tempClearMem, 0, APISMemSize);

          CmdMemory.Seek(0, SeekOrigin.Begin);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);
          // The function code fills int 0 and int 1 stays zero until the server writes its result
          // code there.
          CmdMemory.Seek(0, SeekOrigin.Begin);

          // The acknowledge event is reset before the request is signalled, so a stale
          // acknowledgement from an earlier command cannot satisfy the wait.
          CmdAckEvt.Reset();
          CmdReqEvt.Set();
          
          // The server has ten seconds to acknowledge. On timeout the mutex is released and
          // nothing is read.
          if (!CmdAckEvt.WaitOne(10000))
          {
            CmdMutex.ReleaseMutex();
            return KsError.errTimeout;
          }

          if (Status != null)
          {
            // Header fields are consecutive ints from int 2: State, RequestedState, then the
            // counts of slaves, IO, axes, groups and cams up to int 8.
            CmdMemory.Seek((long)(2 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(int));
            Status.State = (EthercatState)(BitConverter.ToInt32(tempFunc, 0));

            CmdMemory.Seek((long)(3 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(int));
            Status.RequestedState = (EthercatState)(BitConverter.ToInt32(tempFunc, 0));

            CmdMemory.Seek((long)(4 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(int));
            Status.SlaveCount = BitConverter.ToInt32(tempFunc, 0);

            CmdMemory.Seek((long)(5 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(int));
            Status.IOCount = BitConverter.ToInt32(tempFunc, 0);

            CmdMemory.Seek((long)(6 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(int));
            Status.AxesCount = BitConverter.ToInt32(tempFunc, 0);

            CmdMemory.Seek((long)(7 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(int));
            Status.GroupCount = BitConverter.ToInt32(tempFunc, 0);

            CmdMemory.Seek((long)(8 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(int));
            Status.CamCount = BitConverter.ToInt32(tempFunc, 0);

            // The buffer grows from 4 to 8 bytes so the 64-bit stamps fit. Later 4-byte reads use
            // only its first four bytes.
            tempFunc = new byte[8];
            // The subsystem stamp takes ints 10 and 11, and int 9 is not read.
            CmdMemory.Seek((long)(10 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, 8);
            Status.SubsystemConfigurationStamp = BitConverter.ToUInt64(tempFunc, 0);

            // Each per-item table has room for 256 entries, which fixes the section starts: slave
            // states at int 12, IO at 268, axes at 524, groups at 780 and cams at 1036. For
            // example, slave 3's state is int 15, byte 60.
            if (Status.SlaveCount > 0)
            {
              Status.SlaveStates = new EthercatState[Status.SlaveCount];

              for (int i = 0; i < Status.SlaveCount; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (12 + i)), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, sizeof(int));
                Status.SlaveStates[i] = (EthercatState)(BitConverter.ToInt32(tempFunc, 0));
              }
            }
            
            if (Status.IOCount > 0)
            {
              // The IO and axis arrays always get 256 entries when their count is above zero,
              // while slave, group and cam arrays are sized to their count.
              Status.IOStates = new EthercatState[256];

              for (int i = 0; i < 256; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (268 + i)), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, sizeof(int));
                Status.IOStates[i] = (EthercatState)(BitConverter.ToInt32(tempFunc, 0));
              }
            }

            if (Status.AxesCount > 0)
            {
              Status.AxesStates = new Base.AxisState[256];

              for (int i = 0; i < 256; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (524 + i)), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, sizeof(int));
                Status.AxesStates[i] = (Base.AxisState)(BitConverter.ToInt32(tempFunc, 0));
              }
            }

            if (Status.GroupCount > 0)
            {
              Status.GroupStates = new GroupState[Status.GroupCount];

              for (int i = 0; i < Status.GroupCount; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (780 + i)), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, sizeof(int));
                Status.GroupStates[i] = (GroupState)(BitConverter.ToInt32(tempFunc, 0));
              }
            }

            if (Status.CamCount > 0)
            {
              Status.CamStates = new bool[Status.CamCount];

              for (int i = 0; i < Status.CamCount; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (1036 + i)), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, sizeof(int));
                // A cam is reported active only when its int is exactly 1. Any other value,
                // including 2, gives false.
                Status.CamStates[i] = BitConverter.ToInt32(tempFunc, 0) == 1;
              }
            }

            // Stamps are 8 bytes, so each table spans 512 ints and index i sits at start + 2i.
            // Slaves start at int 1292, IO at 1804, axes at 2316, groups at 2828 and cams at 3340,
            // ending at 3852.
            if (Status.SlaveCount > 0)
            {
              Status.SlaveConfigurationStamps = new UInt64[Status.SlaveCount];

              for (int i = 0; i < Status.SlaveCount; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (1292 + (2 * i))), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, 8);
                Status.SlaveConfigurationStamps[i] = BitConverter.ToUInt64(tempFunc, 0);
              }
            }

            if (Status.IOCount > 0)
            {
              Status.IOConfigurationStamps = new UInt64[256];

              for (int i = 0; i < 256; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (1804 + (2 * i))), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, 8);
                Status.IOConfigurationStamps[i] = BitConverter.ToUInt64(tempFunc, 0);
              }
            }

            if (Status.AxesCount > 0)
            {
              Status.AxesConfigurationStamps = new UInt64[256];

              for (int i = 0; i < 256; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (2316 + (2 * i))), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, 8);
                Status.AxesConfigurationStamps[i] = BitConverter.ToUInt64(tempFunc, 0);
              }
            }

            if (Status.GroupCount > 0)
            {
              Status.GroupConfigurationStamps = new UInt64[Status.GroupCount];

              for (int i = 0; i < Status.GroupCount; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (2828 + (2 * i))), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, 8);
                Status.GroupConfigurationStamps[i] = BitConverter.ToUInt64(tempFunc, 0);
              }
            }

            if (Status.CamCount > 0)
            {
              Status.CamConfigurationStamps = new UInt64[Status.CamCount];

              for (int i = 0; i < Status.CamCount; i++)
              {
                CmdMemory.Seek((long)(sizeof(int) * (3340 + (2 * i))), SeekOrigin.Begin);
                CmdMemory.Read(tempFunc, 0, 8);
                Status.CamConfigurationStamps[i] = BitConverter.ToUInt64(tempFunc, 0);
              }
            }
          }

          // The Diagnostics section begins at int 3852, right after the cam stamps. Its master
          // fields come first, then the slave count at int 3858.
          if (Diagnostics != null)
          {
            CmdMemory.Seek((long)(3852 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(UInt32));
            Diagnostics.VendorId = BitConverter.ToUInt32(tempFunc, 0);

            CmdMemory.Seek((long)(3853 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(UInt32));
            Diagnostics.ProductCode = BitConverter.ToUInt32(tempFunc, 0);

            CmdMemory.Seek((long)(3854 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(UInt32));
            Diagnostics.RevisionNo = BitConverter.ToUInt32(tempFunc, 0);

            CmdMemory.Seek((long)(3855 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(UInt32));
            Diagnostics.SerialNo = BitConverter.ToUInt32(tempFunc, 0);

            CmdMemory.Seek((long)(3856 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(UInt32));
            Diagnostics.CyclicPacketLost = BitConverter.ToUInt32(tempFunc, 0);

            CmdMemory.Seek((long)(3857 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(UInt32));
            Diagnostics.AcyclicPacketLost = BitConverter.ToUInt32(tempFunc, 0);

            CmdMemory.Seek((long)(3858 * sizeof(int)), SeekOrigin.Begin);
            CmdMemory.Read(tempFunc, 0, sizeof(UInt32));
            // This slave count is read from the diagnostics section, independent of
            // Status.SlaveCount. A zero gives an empty array rather than null.
            int slaveCount = BitConverter.ToInt32(tempFunc, 0);

            Diagnostics.Slaves = new SlaveDiagnostics[slaveCount];
            for (int i = 0; i < slaveCount; i++)
            {
              Diagnostics.Slaves[i] = new SlaveDiagnostics();

              // Each slave block is 51 ints wide and starts at int 3859 + 51i. For example, slave
              // 1 starts at int 3910, byte 15640. The first 16-bit value of the block is
              // FixedAddress.
              CmdMemory.Seek((long)(3859 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(UInt16));
              Diagnostics.Slaves[i].FixedAddress = BitConverter.ToUInt16(tempFunc, 0);

              // Type and Name are 64-byte ASCII fields packed right after the 16-bit address, at
              // block bytes 2 to 65 and 66 to 129. That is why both seeks add sizeof(UInt16).
              byte[] tstr = new byte[16 * sizeof(int)];
              CmdMemory.Seek((long)(3859 + 51 * i) * sizeof(int) + sizeof(UInt16), SeekOrigin.Begin);
              CmdMemory.Read(tstr, 0, (int)(16 * sizeof(int)));
              // Trim('\0') strips only leading and trailing NULs. A NUL inside the text stays in
              // the string.
              Diagnostics.Slaves[i].Type = new String(System.Text.Encoding.ASCII.GetChars(tstr)).Trim('\0');

              CmdMemory.Seek((long)(3875 + 51 * i) * sizeof(int) + sizeof(UInt16), SeekOrigin.Begin);
              CmdMemory.Read(tstr, 0, (int)(16 * sizeof(int)));
              Diagnostics.Slaves[i].Name = new String(System.Text.Encoding.ASCII.GetChars(tstr)).Trim('\0');

              // Fixed fields resume at block int 33, byte 132 of the block, with DeviceType.
              // Vendor, product, revision and serial follow at ints 34 to 37.
              CmdMemory.Seek((long)(3892 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].DeviceType = BitConverter.ToUInt32(tempFunc, 0);
              
              CmdMemory.Seek((long)(3893 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].VendorId = BitConverter.ToUInt32(tempFunc, 0);

              CmdMemory.Seek((long)(3894 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].ProductCode = BitConverter.ToUInt32(tempFunc, 0);

              CmdMemory.Seek((long)(3895 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].RevisionNo = BitConverter.ToUInt32(tempFunc, 0);

              CmdMemory.Seek((long)(3896 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].SerialNo = BitConverter.ToUInt32(tempFunc, 0);

              CmdMemory.Seek((long)(3897 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              // Int 38 holds two 16-bit halves: MailboxIn in the low bytes and MailboxOut at byte
              // offset 2.
              Diagnostics.Slaves[i].MailboxIn = BitConverter.ToUInt16(tempFunc, 0);
              Diagnostics.Slaves[i].MailboxOut = BitConverter.ToUInt16(tempFunc, sizeof(UInt16));

              CmdMemory.Seek((long)(3898 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              // Int 39 is split into single bytes, and its fourth byte is not read.
              Diagnostics.Slaves[i].LinkStatus = tempFunc[0];
              Diagnostics.Slaves[i].LinkPreset = tempFunc[1];
              Diagnostics.Slaves[i].Flags = tempFunc[2];

              CmdMemory.Seek((long)(3899 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].StationAddress = BitConverter.ToUInt16(tempFunc, 0);
              Diagnostics.Slaves[i].DlStatus = BitConverter.ToUInt16(tempFunc, sizeof(UInt16));

              CmdMemory.Seek((long)(3900 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].AlStatus = BitConverter.ToUInt16(tempFunc, 0);
              Diagnostics.Slaves[i].AlControl = BitConverter.ToUInt16(tempFunc, sizeof(UInt16));

              CmdMemory.Seek((long)(3901 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].AlStatusCode = BitConverter.ToUInt16(tempFunc, 0);
              Diagnostics.Slaves[i].LinkConnStatus = tempFunc[2];
              Diagnostics.Slaves[i].LinkConnControl = tempFunc[3];

              CmdMemory.Seek((long)(3902 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              // Four port addresses come from two ints, ints 43 and 44 of the block, two 16-bit
              // values each.
              Diagnostics.Slaves[i].PortAddress = new UInt16[4];
              Diagnostics.Slaves[i].PortAddress[0] = BitConverter.ToUInt16(tempFunc, 0);
              Diagnostics.Slaves[i].PortAddress[1] = BitConverter.ToUInt16(tempFunc, sizeof(UInt16));

              CmdMemory.Seek((long)(3903 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].PortAddress[2] = BitConverter.ToUInt16(tempFunc, 0);
              Diagnostics.Slaves[i].PortAddress[3] = BitConverter.ToUInt16(tempFunc, sizeof(UInt16));

              CmdMemory.Seek((long)(3904 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              // FrameCrc, PhyCrc and LostLink each copy the four bytes of one int, block ints 45
              // to 47, as a byte per port.
              Diagnostics.Slaves[i].FrameCrc = new byte[4];
              Diagnostics.Slaves[i].FrameCrc[0] = tempFunc[0];
              Diagnostics.Slaves[i].FrameCrc[1] = tempFunc[1];
              Diagnostics.Slaves[i].FrameCrc[2] = tempFunc[2];
              Diagnostics.Slaves[i].FrameCrc[3] = tempFunc[3];

              CmdMemory.Seek((long)(3905 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].PhyCrc = new byte[4];
              Diagnostics.Slaves[i].PhyCrc[0] = tempFunc[0];
              Diagnostics.Slaves[i].PhyCrc[1] = tempFunc[1];
              Diagnostics.Slaves[i].PhyCrc[2] = tempFunc[2];
              Diagnostics.Slaves[i].PhyCrc[3] = tempFunc[3];

              CmdMemory.Seek((long)(3906 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].LostLink = new byte[4];
              Diagnostics.Slaves[i].LostLink[0] = tempFunc[0];
              Diagnostics.Slaves[i].LostLink[1] = tempFunc[1];
              Diagnostics.Slaves[i].LostLink[2] = tempFunc[2];
              Diagnostics.Slaves[i].LostLink[3] = tempFunc[3];

              // CyclicWc is the upper 16-bit half of block int 48, hence the extra sizeof(UInt16)
              // in the seek.
              CmdMemory.Seek((long)(3907 + 51 * i) * sizeof(int) + sizeof(UInt16), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].CyclicWc = BitConverter.ToUInt16(tempFunc, 0);
              
              CmdMemory.Seek((long)(3908 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].NotPresent = BitConverter.ToUInt16(tempFunc, 0);

              CmdMemory.Seek((long)(3909 + 51 * i) * sizeof(int), SeekOrigin.Begin);
              CmdMemory.Read(tempFunc, 0, sizeof(uint));
              Diagnostics.Slaves[i].AbnormalState = BitConverter.ToUInt16(tempFunc, 0);
            }
          }

          // The server's result code at int 1 is read last, and the position returns to 0 for the
          // next command.
          CmdMemory.Seek((long)(1 * sizeof(int)), SeekOrigin.Begin);
          CmdMemory.Read(tempFunc, 0, sizeof(int));
          CmdMemory.Seek(0, SeekOrigin.Begin);

          CmdMutex.ReleaseMutex();
          // The mutex is released on every path after a successful wait, here and in the catch
          // below, so a failed read cannot leave the command area held.
          return (KsError)(BitConverter.ToInt32(tempFunc, 0));
        }
        catch
        {
          CmdMutex.ReleaseMutex();
          return KsError.errFailed;
        }
      }
    }

    public KsError RegisterCallback()
    {
      // Always returns errWrongEnvironment without touching the command area.
      return KsError.errWrongEnvironment;
    }

    public KsError EnableAliases(bool Active)
    { 
      // The offset object is handed to SetParam and GetParam by the lambdas, so parameters and
      // results are addressed through it.
      MemoryOffset offset = new MemoryOffset();

      return LockExecute(KsFunctions.fctEnableAliases, () =>
      {
        // The flag is sent as an int, 1 for active and 0 otherwise.
        SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
      }, () =>
      {
        return KsError.errNoError;
      }, (KsError ksErr) => 
      {
        return ksErr;
      });
    }

    public KsReturn<bool> GetAliasesStatus()
    {
      MemoryOffset offset = new MemoryOffset();

      return LockExecute(KsFunctions.fctGetAliasesStatus, () =>
      {
      }, () =>
      {
        // Aliases are reported active only when the returned int equals 1.
        return new KsReturn<bool>(KsError.errNoError, BitConverter.ToInt32(GetParam(offset, 4), 0) == 1); 
      }, (KsError ksErr) => 
      {
        return new KsReturn<bool>(ksErr);
      });
    }

    public KsReturn<UInt64> GetDCSystemTime(DcCycle Cycle)
    {
      MemoryOffset offset = new MemoryOffset();

      return LockExecute(KsFunctions.fctGetDCSystemTime, () =>
      {
        // The cycle selector is passed as its int value, and the result comes back as an unsigned
        // 64-bit value read through the same offset object.
        SetParam(offset, BitConverter.GetBytes((int)Cycle));
      }, () =>
      {
        return new KsReturn<UInt64>(KsError.errNoError, BitConverter.ToUInt64(GetParam(offset, 8), 0));
      }, (KsError ksErr) => 
      {
        return new KsReturn<UInt64>(ksErr);
      });
    }
    
    /// <summary>
    /// Starts a logging command described by up to Channels.Length channel records and a trigger.
    /// An empty array is accepted and sends a count of 0. It returns a command status whose Value
    /// comes from the server's reply at int 9.
    /// </summary>
    public KsCommandStatus<int> Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration)
    {
      if (!SubsystemIsRunningInt(false).Value)
        return new KsCommandStatus<int>(KsError.errSubsystemNotRunning);

      if (Channels == null)
        return new KsCommandStatus<int>(KsError.errNullParameter);

      lock (CmdMemory)
      {
        // Unlike GetStatusEx, an exception thrown by this wait is not caught here.
        if (!CmdMutex.WaitOne(1000))
          return new KsCommandStatus<int>(KsError.errLinkBusy);

        try
        {
          byte[] tempFunc = BitConverter.GetBytes(65578);
          byte[] tempClearMem = new byte[APISMemSize];

          CmdMemory.Seek(0, SeekOrigin.Begin);
          CmdMemory.Write(tempClearMem, 0, APISMemSize);

          CmdMemory.Seek(0, SeekOrigin.Begin);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          CmdMemory.Seek((long)(2 * sizeof(int)), SeekOrigin.Begin);
          tempFunc = BitConverter.GetBytes(Channels.Length);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          CmdMemory.Seek((long)(3 * sizeof(int)), SeekOrigin.Begin);
          tempFunc = BitConverter.GetBytes(TriggerChannel);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          CmdMemory.Seek((long)(4 * sizeof(int)), SeekOrigin.Begin);
          // TriggerValue is a double and fills ints 4 and 5, so TriggerType follows at int 6 and
          // Duration starts at int 7.
          tempFunc = BitConverter.GetBytes(TriggerValue);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          CmdMemory.Seek((long)(6 * sizeof(int)), SeekOrigin.Begin);
          tempFunc = BitConverter.GetBytes((int)TriggerType);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          CmdMemory.Seek((long)(7 * sizeof(int)), SeekOrigin.Begin);
          tempFunc = BitConverter.GetBytes(Duration);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          // Channel records start at int 23 and take five ints each: Source, Index, _variable,
          // Offset and DataType. For example, channel 2 starts at int 33, byte 132.
          for (int i = 0; i < Channels.Length; i++)
          {
            CmdMemory.Seek((long)((23 + 5 * i) * sizeof(int)), SeekOrigin.Begin);
            tempFunc = BitConverter.GetBytes((int)Channels[i].Source);
            CmdMemory.Write(tempFunc, 0, tempFunc.Length);

            CmdMemory.Seek((long)((24 + 5 * i) * sizeof(int)), SeekOrigin.Begin);
            tempFunc = BitConverter.GetBytes(Channels[i].Index);
            CmdMemory.Write(tempFunc, 0, tempFunc.Length);

            CmdMemory.Seek((long)((25 + 5 * i) * sizeof(int)), SeekOrigin.Begin);
            tempFunc = BitConverter.GetBytes(Channels[i]._variable);
            CmdMemory.Write(tempFunc, 0, tempFunc.Length);

            CmdMemory.Seek((long)((26 + 5 * i) * sizeof(int)), SeekOrigin.Begin);
            tempFunc = BitConverter.GetBytes(Channels[i].Offset);
            CmdMemory.Write(tempFunc, 0, tempFunc.Length);

            CmdMemory.Seek((long)((27 + 5 * i) * sizeof(int)), SeekOrigin.Begin);
            tempFunc = BitConverter.GetBytes((int)Channels[i].DataType);
            CmdMemory.Write(tempFunc, 0, tempFunc.Length);
          }

          CmdMemory.Seek(0, SeekOrigin.Begin);

          CmdAckEvt.Reset();
          CmdReqEvt.Set();

          if (!CmdAckEvt.WaitOne(10000))
          {
            CmdMutex.ReleaseMutex();
            return new KsCommandStatus<int>(KsError.errTimeout);
          }

          // The status is parsed from the command area starting at byte 36, int 9.
          KsCommandStatus<int> ksCmdStatus = new KsCommandStatus<int>(CmdMemory, 9 * sizeof(int));

          // The number the constructor placed in ValueLength is moved into Value, and ValueLength
          // is then set to the size of that int value.
          ksCmdStatus.Value = ksCmdStatus.ValueLength;
          ksCmdStatus.ValueLength = 4; //sizeof(int)

          CmdMutex.ReleaseMutex();

          return ksCmdStatus;
        }
        catch
        {
          CmdMutex.ReleaseMutex();
          return new KsCommandStatus<int>(KsError.errFailed);
        }
      }
    }
    
    public KsCommandStatus<int> StopLog()
    {
      // Builds a busy status with handle 6 and no value and passes it to AbortCommand, so stopping
      // goes through the same path as aborting a running command.
      KsCommandStatus<int> ksCmdStatus = new KsCommandStatus<int>(KsError.errNoError);

      ksCmdStatus.Busy = true;
      ksCmdStatus.Handle = 6;
      ksCmdStatus.ValueLength = 0;

      return AbortCommand(ksCmdStatus);
    }

    /// <summary>
    /// Asks the server for one evaluation parameter aggregated in the chosen way. The result is a
    /// double read from ints 4 and 5.
    /// </summary>
    public KsReturn<double> GetEvaluationParameter(KsEvaluationParameter ParameterNumber, KsAggregateType AggregateType)
    {
      if (!SubsystemIsRunningInt(false).Value)
        return new KsReturn<double>(KsError.errSubsystemNotRunning);

      lock (CmdMemory)
      {
        if (!CmdMutex.WaitOne(1000))
          return new KsReturn<double>(KsError.errLinkBusy);

        try
        {        
          byte[] tempFunc = BitConverter.GetBytes(65684);
          byte[] tempClearMem = new byte[APISMemSize];

          CmdMemory.Seek(0, SeekOrigin.Begin);
          CmdMemory.Write(tempClearMem, 0, APISMemSize);

          CmdMemory.Seek(0, SeekOrigin.Begin);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          // The parameter number goes to int 2 and the aggregate type to int 3, each as its enum's
          // int value.
          CmdMemory.Seek((long)(2 * sizeof(int)), SeekOrigin.Begin);
          tempFunc = BitConverter.GetBytes((int)ParameterNumber);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          CmdMemory.Seek((long)(3 * sizeof(int)), SeekOrigin.Begin);
          tempFunc = BitConverter.GetBytes((int)AggregateType);
          CmdMemory.Write(tempFunc, 0, tempFunc.Length);

          CmdMemory.Seek(0, SeekOrigin.Begin);

          CmdAckEvt.Reset();
          CmdReqEvt.Set();

          if (!CmdAckEvt.WaitOne(10000))
          {
            CmdMutex.ReleaseMutex();
            return new KsReturn<double>(KsError.errTimeout);
          }

          CmdMemory.Seek((long)(4 * sizeof(int)), SeekOrigin.Begin);
          tempFunc = new byte[sizeof(UInt64)];
          // The double is read before the error code and returned alongside it whatever that code
          // is. Callers should check the error before using the value.
          CmdMemory.Read(tempFunc, 0, sizeof(UInt64));

          CmdMemory.Seek((long)(1 * sizeof(int)), SeekOrigin.Begin);
          byte[] tempFunc2 = new byte[sizeof(int)];
          CmdMemory.Read(tempFunc2, 0, sizeof(int));
          CmdMemory.Seek(0, SeekOrigin.Begin);

          CmdMutex.ReleaseMutex();
          return new KsReturn<double>((KsError)BitConverter.ToInt32(tempFunc2, 0), BitConverter.ToDouble(tempFunc, 0));
        }
        catch
        {
          CmdMutex.ReleaseMutex();
          return new KsReturn<double>(KsError.errFailed);
        }
      }
    }

    public KsError SetHeartbeat(bool Enable, double Timeout)
    {
      MemoryOffset offset = new MemoryOffset();

      return LockExecute(KsFunctions.fctSetHeartbeat, () =>
      {
        // The two SetParam calls share one offset object, so their order here sets the order of
        // the enable flag, sent as 1 or 0, and the timeout double in the request.
        SetParam(offset, BitConverter.GetBytes(Enable ? 1 : 0));
        SetParam(offset, BitConverter.GetBytes(Timeout));
      }, () =>
      {
        return KsError.errNoError;
      }, (KsError ksErr) =>
      {
        return ksErr;
      });
    }

    public KsError PulseHeartbeat()
    {
      MemoryOffset offset = new MemoryOffset();

      // No parameters are written. Only the function code and the server's result matter.
      return LockExecute(KsFunctions.fctPulseHeartbeat, () =>
      {
      }, () =>
      {
        return KsError.errNoError;
      }, (KsError ksErr) =>
      {
        return ksErr;
      });
    }

    public KsCommandStatus RestartSlave(Int32 SlaveId)
    {
      MemoryOffset offset = new MemoryOffset();

      return LockExecute(KsFunctions.fctRestartSlave, () =>
      {
        // The slave id is the only parameter. On success, 14 ints (56 bytes) read through the same
        // offset object are handed to KsCommandStatus to build the returned status.
        SetParam(offset, BitConverter.GetBytes(SlaveId));
      }, () =>
      {
        return new KsCommandStatus(GetParam(offset, sizeof(int) * 14));
      }, (KsError ksErr) =>
      {
        return new KsCommandStatus(ksErr);
      });
    }
  }
}
