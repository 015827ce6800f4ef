/*
 * Sends EtherCAT link requests to a shared-memory command block using the same handshake as the
 * other API methods. The handshake takes MemoryLock and hAPIMutex, verifies CheckLinkStatus and
 * zeroes APISMemSize bytes at APIOffset. It then writes a command code at offset 0 and arguments
 * from offset 8, resets hAPIAckEvt, sets hAPICmdEvt, waits up to 10 seconds and reads the return
 * code from offset 4. ConfigLinkedDevice packs a linked device description whose layout after
 * offset 20 depends on the coupler protocol. GetFullStatus decodes a reply holding flags, state,
 * counts and two variable-length state arrays into a SubsystemStatus. Every exit path taken after
 * the mutex is acquired releases it.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Permissions;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using System.Security.Principal;
using System.IO;
using RennoLix.KINGSTAR.Base;

using RennoLix.RTX64.RTAPI;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class EtherCATLink : IEtherCATLink
        {
            private RennoLix.RTX64.Control.Subsystem mRTX = new RennoLix.RTX64.Control.Subsystem();

            /// <summary>
            /// Settings is cast with 'as' to the type the protocol expects: EcatMdpSetting,
            /// IoLinkSetting, CanOpenSetting, or string for protoEsi. If the type does not match,
            /// the cast yields null and the member access throws. The catch block then turns that
            /// into ReturnCode.Failed.
            /// </summary>
            public ReturnCode ConfigLinkedDevice(int EthercatSlaveId, int LinkedDeviceId, CouplerProtocol Protocol, object Settings)
            {
                // Without a mutex the handshake cannot run, so WrongEnv is returned before
                // MemoryLock is taken.
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    //Lock the API mutex
                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                
                    byte[] b;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Command
                        b = new byte[4];
                        b = BitConverter.GetBytes((int)KSFunctions.eConfigLinkedDevice);

                        //Clear Shared Memory
                        byte[] Zero = new byte[APISMemSize];
                        // Zeroing the whole block means that every byte not written below, such as
                        // pads and unused record slots, reaches the other side as zero.
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zero, 0, APISMemSize);

                        //Write command
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(b, 0, b.Length);
                        // Header layout: command at 0, return code slot at 4, slave id at 8,
                        // linked device id at 12, protocol at 16. Protocol-specific data starts at
                        // 20.
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);

                        b = BitConverter.GetBytes(EthercatSlaveId);
                        KSMSharedMem.Write(b, 0, b.Length);
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);

                        b = BitConverter.GetBytes(LinkedDeviceId);
                        KSMSharedMem.Write(b, 0, b.Length);
                        KSMSharedMem.Seek((long)APIOffset + 16, SeekOrigin.Begin);

                        b = BitConverter.GetBytes((int)Protocol);
                        KSMSharedMem.Write(b, 0, b.Length);

                        // EtherCAT layout: input length at 20, output length at 24, SDO command
                        // count at 28, then the 16-byte SDO records.
                        if (Protocol == CouplerProtocol.protoEtherCAT)
                        {
                            KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);

                            b = BitConverter.GetBytes((Settings as EcatMdpSetting).InputLength);
                            KSMSharedMem.Write(b, 0, b.Length);

                            KSMSharedMem.Seek((long)APIOffset + 24, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as EcatMdpSetting).OutputLength);
                            KSMSharedMem.Write(b, 0, b.Length);

                            KSMSharedMem.Seek((long)APIOffset + 28, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as EcatMdpSetting).SdoCommands.Length);
                            KSMSharedMem.Write(b, 0, b.Length);

                            for (int i = 0; i < (Settings as EcatMdpSetting).SdoCommands.Length; i++)
                            {
                                // Each SDO record starts at (8 + i*4)*4 = 32 + 16*i bytes. For
                                // example, i = 0 lands at 32 and i = 2 at 64, so the records are
                                // contiguous after the count.
                                KSMSharedMem.Seek((long)APIOffset + ((8 + (i * 4)) * 4), SeekOrigin.Begin);
                                
                                //2 byte unsigned short index + 1 bye unsigned sub_index + 1 byte pad + 4 byte signed length + 8 bytes data (max 8 bytes)
                                byte[] indexBytes = new byte[16];
                                // Only the first two bytes of GetBytes(Index) are kept, in
                                // BitConverter's host byte order. The sub-index is copied as one
                                // byte.
                                indexBytes[0] = BitConverter.GetBytes((Settings as EcatMdpSetting).SdoCommands[i].Index)[0];
                                indexBytes[1] = BitConverter.GetBytes((Settings as EcatMdpSetting).SdoCommands[i].Index)[1];
                                indexBytes[2] = (Settings as EcatMdpSetting).SdoCommands[i].SubIndex;
                                //indexBytes[3] is a pad and isn't set - align next element to 32bit
                                indexBytes[4] = BitConverter.GetBytes((Settings as EcatMdpSetting).SdoCommands[i].Data.Length)[0];
                                indexBytes[5] = BitConverter.GetBytes((Settings as EcatMdpSetting).SdoCommands[i].Data.Length)[1];
                                indexBytes[6] = BitConverter.GetBytes((Settings as EcatMdpSetting).SdoCommands[i].Data.Length)[2];
                                indexBytes[7] = BitConverter.GetBytes((Settings as EcatMdpSetting).SdoCommands[i].Data.Length)[3];
                                // The copy stops at 8 bytes or at the data length, whichever is
                                // smaller. With 3 data bytes, record bytes 8 to 10 are filled and
                                // 11 to 15 stay zero from the clear. With 12 data bytes, only the
                                // first 8 are sent while the length field still says 12.
                                for(int x = 0; x < 8 && x < (Settings as EcatMdpSetting).SdoCommands[i].Data.Length; x++)
                                {
                                    indexBytes[8 + x] = (Settings as EcatMdpSetting).SdoCommands[i].Data[x];
                                }
                                KSMSharedMem.Write(indexBytes, 0, 16);
                            }
                        }
                        // IO-Link layout is one 12-byte record at offset 20. It holds revision and
                        // SPDU bytes, 2 bytes of Control, 4 bytes of InputLength and 4 bytes of
                        // OutputLength.
                        if (Protocol == CouplerProtocol.protoIoLink)
                        {
                            KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                            byte[] MdpSetting = new byte[12];
                            MdpSetting[0] = (Settings as IoLinkSetting).Revision;
                            MdpSetting[1] = (Settings as IoLinkSetting).Spdu;
                            MdpSetting[2] = BitConverter.GetBytes((Settings as IoLinkSetting).Control)[0];
                            MdpSetting[3] = BitConverter.GetBytes((Settings as IoLinkSetting).Control)[1];
                            MdpSetting[4] = BitConverter.GetBytes((Settings as IoLinkSetting).InputLength)[0];
                            MdpSetting[5] = BitConverter.GetBytes((Settings as IoLinkSetting).InputLength)[1];
                            MdpSetting[6] = BitConverter.GetBytes((Settings as IoLinkSetting).InputLength)[2];
                            MdpSetting[7] = BitConverter.GetBytes((Settings as IoLinkSetting).InputLength)[3];
                            MdpSetting[8] = BitConverter.GetBytes((Settings as IoLinkSetting).OutputLength)[0];
                            MdpSetting[9] = BitConverter.GetBytes((Settings as IoLinkSetting).OutputLength)[1];
                            MdpSetting[10] = BitConverter.GetBytes((Settings as IoLinkSetting).OutputLength)[2];
                            MdpSetting[11] = BitConverter.GetBytes((Settings as IoLinkSetting).OutputLength)[3];
                            KSMSharedMem.Write(MdpSetting, 0, 12);
                        }
                        // CANopen layout: Rx PDO count at 20 with 12-byte records from 24, Tx PDO
                        // count at 72 with records from 76, and SDO count at 124 with 16-byte
                        // records from 128.
                        if (Protocol == CouplerProtocol.protoCANopen)
                        {
                            KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as CanOpenSetting).RxPdos.Length);
                            KSMSharedMem.Write(b, 0, b.Length);

                            for (int i = 0; i < (Settings as CanOpenSetting).RxPdos.Length; i++)
                            {
                                // The Rx record offset is (6 + i*3)*4 = 24 + 12*i. For example, i
                                // = 1 gives 36 and i = 3 gives 60.
                                KSMSharedMem.Seek((long)APIOffset + ((6 + i * 3) * 4), SeekOrigin.Begin);
                                byte[] indexBytes = new byte[12];

                                // Record layout: the first byte of GetBytes(Enable), three zero
                                // pad bytes, 4 bytes of Length, 2 bytes of Index, one Trigger
                                // byte, and a final byte left zero.
                                indexBytes[0] = BitConverter.GetBytes((Settings as CanOpenSetting).RxPdos[i].Enable)[0];
                                indexBytes[1] = 0;
                                indexBytes[2] = 0;
                                indexBytes[3] = 0;

                                indexBytes[4] = BitConverter.GetBytes((Settings as CanOpenSetting).RxPdos[i].Length)[0];
                                indexBytes[5] = BitConverter.GetBytes((Settings as CanOpenSetting).RxPdos[i].Length)[1];
                                indexBytes[6] = BitConverter.GetBytes((Settings as CanOpenSetting).RxPdos[i].Length)[2];
                                indexBytes[7] = BitConverter.GetBytes((Settings as CanOpenSetting).RxPdos[i].Length)[3];

                                indexBytes[8] = BitConverter.GetBytes((Settings as CanOpenSetting).RxPdos[i].Index)[0];
                                indexBytes[9] = BitConverter.GetBytes((Settings as CanOpenSetting).RxPdos[i].Index)[1];
                                
                                indexBytes[10] = (Settings as CanOpenSetting).RxPdos[i].Trigger;
                                KSMSharedMem.Write(indexBytes, 0, 12);
                            }

                            // The Tx count sits at the fixed offset 72, independent of how many Rx
                            // records were written.
                            KSMSharedMem.Seek((long)APIOffset + 72, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as CanOpenSetting).TxPdos.Length);
                            KSMSharedMem.Write(b, 0, b.Length);

                            for (int i = 0; i < (Settings as CanOpenSetting).TxPdos.Length; i++)
                            {
                                // The Tx record offset is (19 + i*3)*4 = 76 + 12*i. For example, i
                                // = 0 gives 76 and i = 2 gives 100.
                                KSMSharedMem.Seek((long)APIOffset + ((19 + i * 3) * 4), SeekOrigin.Begin);
                                byte[] indexBytes = new byte[12];

                                indexBytes[0] = BitConverter.GetBytes((Settings as CanOpenSetting).TxPdos[i].Enable)[0];
                                indexBytes[1] = 0;
                                indexBytes[2] = 0;
                                indexBytes[3] = 0;

                                indexBytes[4] = BitConverter.GetBytes((Settings as CanOpenSetting).TxPdos[i].Length)[0];
                                indexBytes[5] = BitConverter.GetBytes((Settings as CanOpenSetting).TxPdos[i].Length)[1];
                                indexBytes[6] = BitConverter.GetBytes((Settings as CanOpenSetting).TxPdos[i].Length)[2];
                                indexBytes[7] = BitConverter.GetBytes((Settings as CanOpenSetting).TxPdos[i].Length)[3];

                                indexBytes[8] = BitConverter.GetBytes((Settings as CanOpenSetting).TxPdos[i].Index)[0];
                                indexBytes[9] = BitConverter.GetBytes((Settings as CanOpenSetting).TxPdos[i].Index)[1];
                                
                                indexBytes[10] = (Settings as CanOpenSetting).TxPdos[i].Trigger;


                                KSMSharedMem.Write(indexBytes, 0, 12);
                            }

                            // CANopen SDO records use the same 16-byte format as the EtherCAT
                            // branch. They start at (32 + i*4)*4 = 128 + 16*i, so i = 1 lands at
                            // 144.
                            KSMSharedMem.Seek((long)APIOffset + 124, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as CanOpenSetting).SdoCommands.Length);
                            KSMSharedMem.Write(b, 0, b.Length);

                            for (int i = 0; i < (Settings as CanOpenSetting).SdoCommands.Length; i++)
                            {
                                KSMSharedMem.Seek((long)APIOffset + ((32 + (i * 4)) * 4), SeekOrigin.Begin);
                                
                                //2 byte unsigned short index + 1 bye unsigned sub_index + 1 byte pad + 4 byte signed length + 8 bytes data (max 8 bytes)
                                byte[] indexBytes = new byte[16];
                                indexBytes[0] = BitConverter.GetBytes((Settings as CanOpenSetting).SdoCommands[i].Index)[0];
                                indexBytes[1] = BitConverter.GetBytes((Settings as CanOpenSetting).SdoCommands[i].Index)[1];
                                indexBytes[2] = (Settings as CanOpenSetting).SdoCommands[i].SubIndex;
                                //indexBytes[3] is a pad and isn't set - align next element to 32bit
                                indexBytes[4] = BitConverter.GetBytes((Settings as CanOpenSetting).SdoCommands[i].Data.Length)[0];
                                indexBytes[5] = BitConverter.GetBytes((Settings as CanOpenSetting).SdoCommands[i].Data.Length)[1];
                                indexBytes[6] = BitConverter.GetBytes((Settings as CanOpenSetting).SdoCommands[i].Data.Length)[2];
                                indexBytes[7] = BitConverter.GetBytes((Settings as CanOpenSetting).SdoCommands[i].Data.Length)[3];
                                for (int x = 0; x < 8 && x < (Settings as CanOpenSetting).SdoCommands[i].Data.Length; x++)
                                {
                                    indexBytes[8 + x] = (Settings as CanOpenSetting).SdoCommands[i].Data[x];
                                }
                                KSMSharedMem.Write(indexBytes, 0, 16);
                            }
                        }
                        
                        // Both EL6695 variants send only the input and output lengths at 20 and
                        // 24. They also read Settings as EcatMdpSetting but send no SDO list.
                        if (Protocol == CouplerProtocol.protoEl6695Secondary)
                        {
                            KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as EcatMdpSetting).InputLength);
                            KSMSharedMem.Write(b, 0, b.Length);

                            KSMSharedMem.Seek((long)APIOffset + 24, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as EcatMdpSetting).OutputLength);
                            KSMSharedMem.Write(b, 0, b.Length);
                        }
                        if (Protocol == CouplerProtocol.protoEl6695Primary)
                        {
                            KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as EcatMdpSetting).InputLength);
                            KSMSharedMem.Write(b, 0, b.Length);

                            KSMSharedMem.Seek((long)APIOffset + 24, SeekOrigin.Begin);
                            b = BitConverter.GetBytes((Settings as EcatMdpSetting).OutputLength);
                            KSMSharedMem.Write(b, 0, b.Length);
                        }

                        // The string is written as ASCII from offset 20 with no length or
                        // terminator. The earlier zero fill leaves the bytes after it as zero.
                        if (Protocol == CouplerProtocol.protoEsi)
                        {
                            KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                            b = ASCIIEncoding.ASCII.GetBytes((Settings as string));
                            KSMSharedMem.Write(b, 0, b.Length);
                        }
                        // The position is returned to the block start before the other side is
                        // signalled. If the protocol matches no branch, only the header fields are
                        // sent.
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);

                        // Resetting the acknowledgment event before setting the command event
                        // keeps an old acknowledgment from ending the wait. The wait gives up
                        // after 10000 ms and returns Failed.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // b is reused as the 4-byte buffer for the return code. It still holds the
                        // last array assigned to it above.
                        KSMSharedMem.Seek((long)APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex(); //Release the mutex for other API calls

                        return (ReturnCode)BitConverter.ToInt32(b, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Status is filled field by field from the reply, and its IoStates and AxisStates
            /// arrays are replaced with new ones on every successful read.
            /// </summary>
            public ReturnCode GetFullStatus(ref SubsystemStatus Status)
            {
                // A missing mutex means the environment was never set up, so WrongEnv is returned
                // at once.
                if (hAPIMutex == null)
                    return ReturnCode.WrongEnv;
                lock (MemoryLock)
                {
                    //Lock the API mutex
                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;


                    byte[] b;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Command
                        b = new byte[4];
                        // Only the command code is sent, since this request has no arguments.
                        b = BitConverter.GetBytes((int)KSFunctions.eGetSubsystemStatus);

                        //Clear Shared Memory
                        byte[] Zero = new byte[APISMemSize];
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zero, 0, APISMemSize);

                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(b, 0, b.Length);

                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        /*Read the returned values*/
                        //Created
                        KSMSharedMem.Seek((long)APIOffset + (2 * 4), SeekOrigin.Begin);
                        // Reply layout in 4-byte slots: Created at 8, Started at 12, State at 16,
                        // slave count at 20, I/O module count at 24, axis count at 28, then the
                        // two state arrays from 32.
                        KSMSharedMem.Read(b, 0, 4);
                        // Any nonzero int counts as true.
                        Status.Created = BitConverter.ToInt32(b, 0) != 0;

                        //Started
                        KSMSharedMem.Seek((long)APIOffset + (3 * 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        Status.Started = BitConverter.ToInt32(b, 0) != 0;
                       
                        //State
                        KSMSharedMem.Seek((long)APIOffset + (4 * 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        Status.State = (KSM_State)BitConverter.ToInt32(b, 0);

                        //Slave Count
                        KSMSharedMem.Seek((long)APIOffset + (5 * 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        Status.SlaveCount = BitConverter.ToInt32(b, 0);

                        //IOModule Count
                        KSMSharedMem.Seek((long)APIOffset + (6 * 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        int iCount = BitConverter.ToInt32(b, 0);
                        // The array size comes straight from the reply. A negative count makes the
                        // allocation throw, and the catch block then returns Failed.
                        Status.IoStates = new IoModuleState[iCount];

                        //Axis Count
                        KSMSharedMem.Seek((long)APIOffset + (7 * 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        int aCount = BitConverter.ToInt32(b, 0);
                        Status.AxisStates = new AxisState[aCount];

                        //IOModule States
                        for (int i = 0; i < iCount; i++)
                        {
                            // I/O module state i is at (8 + i)*4. With two modules they are at 32
                            // and 36.
                            KSMSharedMem.Seek((long)APIOffset + ((8 + i) * 4), SeekOrigin.Begin);
                            KSMSharedMem.Read(b, 0, 4);
                            Status.IoStates[i] = (IoModuleState)BitConverter.ToInt32(b, 0);
                        }

                        //Axis States
                        for (int i = 0; i < aCount; i++)
                        {
                            // Axis states follow directly after the I/O states. With iCount = 2
                            // and three axes they sit at 40, 44 and 48.
                            KSMSharedMem.Seek((long)APIOffset + ((8 + iCount + i) * 4), SeekOrigin.Begin);
                            KSMSharedMem.Read(b, 0, 4);
                            Status.AxisStates[i] = (AxisState)BitConverter.ToInt32(b, 0);
                        }
                        
                        // The return code is read only after every Status field has been assigned.
                        // A caller therefore sees updated fields even when the code reports an
                        // error.
                        KSMSharedMem.Seek((long)APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex(); //Release the mutex for other API calls

                        return (ReturnCode)BitConverter.ToInt32(b, 0);
                    }
                    catch
                    {
                        // An exception during any read or cast leaves Status partly filled. The
                        // mutex is still released so later calls are not blocked.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

        }
    }
}
