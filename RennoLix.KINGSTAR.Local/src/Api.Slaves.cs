/*
 * Slave-level and heartbeat commands for the Api class. Each command is written into the shared
 * command block CmdMemory, and the other side answers in the same block. Methods built on
 * LockExecute pass it four things: a function code, a delegate that writes parameters through
 * SetParam at a running MemoryOffset, a delegate that builds the result with GetParam, and a
 * delegate that maps an error code to the return type. The other methods do the exchange by hand.
 * They check that the subsystem is running, take the CmdMemory monitor and then CmdMutex within
 * one second, and zero the block. They write the function code at byte 0 and the parameters from
 * byte 8, signal CmdReqEvt, wait up to ten seconds for CmdAckEvt, and decode the reply at fixed
 * offsets. Every path that acquired CmdMutex releases it before returning, whether the call
 * succeeds, times out or throws.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.IO;
using System.Text;

namespace RennoLix.KINGSTAR.Local.Api
{
    /// <snippetAPIData>
    /// <api tclass="IApi" cy_ecat="3" cz_skip="" cl_odesys="3" cp_description="API for accessing KING_star">
    ///     <interface>
    ///         <member id="SetHeartbeat" cy_ecat="0" cz_skip="" cl_odesys="3" cp_description="Test" cz_notImplemented="true">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="Enable" type="[Bool32]" CdMinorProgrammingLanguageType="bool" CdLongProgrammingLanguageType="VARIANT_BOOL"  />
    ///                     <param name="Timeout" type="[Real64]" CdMinorProgrammingLanguageType="double" CdLongProgrammingLanguageType="double" />
    ///                 </params>
    ///             <return type="KsError" CdMinorProgrammingLanguageType="KsError" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///         <member id="PulseHeartbeat" cy_ecat="0" cz_skip="" cl_odesys="3" cp_description="Test" cz_notImplemented="true">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params />
    ///             <return type="KsError" CdMinorProgrammingLanguageType="KsError" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///         <member id="RestartSlave" cy_ecat="6" cz_skip="" cl_odesys="7" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                 </params>
    ///             <return type="KsCommandStatus" CdMinorProgrammingLanguageType="KsCommandStatus" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///         <member id="RequestSlaveState" cy_ecat="6" cz_skip="" cl_odesys="7" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="State" type="EthercatState" CdMinorProgrammingLanguageType="EthercatState" CdLongProgrammingLanguageType="KING_star"  />
    ///                 </params>
    ///             <return type="KsCommandStatus" CdMinorProgrammingLanguageType="KsCommandStatus" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///         <member id="GetSlaveById" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="Index" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                 </params>
    ///             <return type="KsReturn&lt;SlaveStatus&gt;" CdMinorProgrammingLanguageType="KsReturn_SlaveStatus" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///                 <tclassmerge from="IApi" to="KsReturn_SlaveStatus">
    ///                     <templateparams>
    ///                         <templateparam typename="SlaveStatus" />
    ///                     </templateparams>
    ///                 </tclassmerge>
    ///             </signature>
    ///         </member>
    ///         <member id="ReadSlaveRegister" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="Offset" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="Length" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                 </params>
    ///             <return type="KsCommandStatus&lt;Int8[]&gt;" CdMinorProgrammingLanguageType="KsCommandStatus_Int8_arr" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///                 <tclassmerge from="IApi" to="KsCommandStatus_Int8_arr">
    ///                     <templateparams>
    ///                         <templateparam typename="Int8[]" />
    ///                     </templateparams>
    ///                 </tclassmerge>
    ///             </signature>
    ///         </member>
    ///         <member id="WriteSlaveRegister" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="Offset" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="Data" type="[Int8]" CdMinorProgrammingLanguageType="Byte" CdLongProgrammingLanguageType="char"  cl_array="1"  />
    ///                 </params>
    ///             <return type="KsCommandStatus" CdMinorProgrammingLanguageType="KsCommandStatus" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///         <member id="ReadSlaveEEprom" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="Offset" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                 </params>
    ///             <return type="KsCommandStatus&lt;UInt32&gt;" CdMinorProgrammingLanguageType="KsCommandStatus_UInt32" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///                 <tclassmerge from="IApi" to="KsCommandStatus_UInt32">
    ///                     <templateparams>
    ///                         <templateparam typename="UInt32" />
    ///                     </templateparams>
    ///                 </tclassmerge>
    ///             </signature>
    ///         </member>
    ///         <member id="WriteSlaveEEprom" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="Offset" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="Data" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="unsigned int"  />
    ///                 </params>
    ///             <return type="KsCommandStatus" CdMinorProgrammingLanguageType="KsCommandStatus" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///         <member id="ReadSlaveAlias" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                 </params>
    ///             <return type="KsCommandStatus&lt;UInt16&gt;" CdMinorProgrammingLanguageType="KsCommandStatus_UInt16" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///                 <tclassmerge from="IApi" to="KsCommandStatus_UInt16">
    ///                     <templateparams>
    ///                         <templateparam typename="UInt16" />
    ///                     </templateparams>
    ///                 </tclassmerge>
    ///             </signature>
    ///         </member>
    ///         <member id="WriteSlaveAlias" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                     <param name="Alias" type="[Int16]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="unsigned short"  />
    ///                 </params>
    ///             <return type="KsCommandStatus" CdMinorProgrammingLanguageType="KsCommandStatus" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///         <member id="ResetSlaveEsc" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                 </params>
    ///             <return type="KsCommandStatus" CdMinorProgrammingLanguageType="KsCommandStatus" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///         <member id="ReloadSlaveEEprom" cy_ecat="8" cz_skip="" cl_odesys="9" cp_description="Test">
    ///             <signature cz_nonVirtualSig="false">
    ///                 <params>
    ///                     <param name="SlaveId" type="[Int32]" CdMinorProgrammingLanguageType="Integer" CdLongProgrammingLanguageType="int"  />
    ///                 </params>
    ///             <return type="KsCommandStatus" CdMinorProgrammingLanguageType="KsCommandStatus" CdLongProgrammingLanguageType="KING_star" />
    ///                         
    ///             </signature>
    ///         </member>
    ///     </interface>
    /// </api>
    /// </snippetAPIData>
    public partial class Api
    {
        /// <snippetAPIData>
        ///         <member id="SetHeartbeat">
        /// </snippetAPIData>
        /// <summary>
        /// Sets the heartbeat for the calling application, and enables/disables the heartbeat monitoring.
        /// </summary>
        /// <param name="Enable">Enables/ disables the hearbeat monitoring.</param>
        /// <param name="Timeout">The Heartbeat timeout, in seconds.</param>
        /// <returns>If succeeds, [KS_NO_ERROR].</returns>
        public KsError SetHeartbeat(bool Enable, double Timeout)
        {
            /// <snippetAPIData>
            ///             <signature/> <daccess cy_ecat="1" cz_skip="" cl_odesys="3"/><ins/><del/></member>
            ///         <member id="PulseHeartbeat">
            /// </snippetAPIData>
            var offset = new MemoryOffset();
            // The first delegate fills the parameter area, the second runs once the call has been
            // answered, and the third receives the error code when the call fails.
            return LockExecute<KsError>(KsFunctions.fctSetHeartbeat, () =>
            {
                // Enable is sent as a 4-byte int, 1 for true and 0 for false, not as the 1-byte
                // value that BitConverter.GetBytes(bool) would give.
                SetParam(offset, BitConverter.GetBytes(Enable ? 1 : 0));
                // Timeout is sent as an 8-byte double right after the 4-byte flag, so the
                // parameters take 12 bytes in all.
                SetParam(offset, BitConverter.GetBytes(Timeout));
            }, () =>
            {
                // No reply data is read here, so a call that gets through counts as success.
                return KsError.errNoError;
            }, ksErr =>
            {
                // The error code is returned unchanged because KsError is already the return type.
                return ksErr;
            });
        }

        /// <summary>
        /// Updates the calling app's heartbeat, by resetting the heartbeat timeout timer.
        /// </summary>
        /// <returns>If succeeds, [KS_NO_ERROR].</returns>
        public KsError PulseHeartbeat()
        {
            /// <snippetAPIData>
            ///             <signature/><daccess cy_ecat="1" cz_skip="" cl_odesys="3"/></member>
            ///         <member id="RestartSlave">
            /// </snippetAPIData>
            var offset = new MemoryOffset();
            // No parameters are written, so the request carries only fctPulseHeartbeat. Success
            // and error are mapped the same way as in SetHeartbeat.
            return LockExecute<KsError>(KsFunctions.fctPulseHeartbeat, () =>
            {
            }, () =>
            {
                return KsError.errNoError;
            }, ksErr =>
            {
                return ksErr;
            });
        }

        /// <summary>
        /// Restarts a specified slave, returning it to operational state if it has been preop'd due to error.
        /// </summary>
        /// <param name="SlaveId">The Slave Id of the slave to restart.</param>
        public KsCommandStatus RestartSlave(int SlaveId)
        {
            /// <snippetAPIData>
            ///             <signature/><daccess cy_ecat="7" cz_skip="" cl_odesys="7"/></member>
            ///         <member id="RequestSlaveState">
            /// </snippetAPIData>
            var offset = new MemoryOffset();
            // The only parameter is the 4-byte SlaveId.
            return LockExecute<KsCommandStatus>(KsFunctions.fctRestartSlave, () =>
            {
                SetParam(offset, BitConverter.GetBytes(SlaveId));
            }, () =>
            {
                // The 56 bytes after the parameters are handed to KsCommandStatus to decode. The
                // register and EEPROM methods below read a status block of the same size.
                return new KsCommandStatus(GetParam(offset, 56));
            }, ksErr =>
            {
                // An error is wrapped in a KsCommandStatus, so callers check one type whether the
                // call failed or the command reported its own status.
                return new KsCommandStatus(ksErr);
            });
        }

        /// <summary>
        /// Asks slave SlaveId to move to State. The parameters are two 4-byte ints, 8 bytes in
        /// total, and they are followed by the 56-byte status.
        /// </summary>
        public KsCommandStatus RequestSlaveState(int SlaveId, EthercatState State)
        {
            /// <snippetAPIData>
            ///             <signature/><daccess cy_ecat="7" cz_skip="" cl_odesys="7"/></member>
            ///         <member id="GetSlaveById">
            /// </snippetAPIData>
            var offset = new MemoryOffset();
            return LockExecute<KsCommandStatus>(KsFunctions.fctRequestSlaveState, () =>
            {
                SetParam(offset, BitConverter.GetBytes(SlaveId));
                // BitConverter has no overload for an enum, so State is cast to int and sent as
                // its 4-byte numeric value.
                SetParam(offset, BitConverter.GetBytes((int)State));
            }, () =>
            {
                // The shared offset has advanced past both ints, so the status is read from just
                // after them.
                return new KsCommandStatus(GetParam(offset, 56));
            }, ksErr =>
            {
                return new KsCommandStatus(ksErr);
            });
        }

        /// <summary>
        /// Gets a specified slave. If it doesn't exist will return [KS_SLAVE_DOES_NOT_EXIST]
        /// </summary>
        /// <param name="Index">The Slave Id.</param>
        /// <returns>If succeeds, the slave at that address.</returns>
        public KsReturn<SlaveStatus> GetSlaveById(int Index)
        {
            /// <snippetAPIData>
            ///             <signature/><daccess cy_ecat="9" cz_skip="" cl_odesys="9"/></member>
            ///         <member id="ReadSlaveRegister">
            /// </snippetAPIData>
            if (SubsystemIsRunningInt(false).Value == false)
            {
                // This check runs before any locking, so a stopped subsystem fails at once and the
                // command block is not touched.
                return new KsReturn<SlaveStatus>(KsError.errSubsystemNotRunning);
            }
            // The monitor on CmdMemory stops threads in this process from interleaving Seek, Write
            // and Read calls on the shared stream. CmdMutex, taken inside it, guards the block for
            // the whole request and reply.
            lock (CmdMemory)
            {
                // If the mutex cannot be acquired within 1000 ms, the call gives up with
                // errLinkBusy. Nothing has been written yet, so there is nothing to undo.
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<SlaveStatus>(KsError.errLinkBusy);
                }

                // Every exit from here releases CmdMutex. A Mutex belongs to the thread that
                // acquired it, and that holds here because all the work runs synchronously inside
                // the lock.
                try
                {
                    // The function code goes out as a 4-byte int at byte 0.
                    var data = BitConverter.GetBytes((int)KsFunctions.fctGetSlaveById);
                    // A zero buffer the size of the whole block is written first. No byte left
                    // over from an earlier command can then be read as part of this request or its
                    // reply.
                    var data1 = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data1, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);

                    // Bytes 4 to 7 are skipped because the reply puts the error code there, and it
                    // is read back at the end. Index goes at byte 8.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // A zero-timeout wait takes away an acknowledgement still pending from before,
                    // if the event resets automatically. The wait below then ends only on the
                    // reply to this request.
                    CmdAckEvt.WaitOne(0);
                    // CmdReqEvt tells the other side that a complete request is in the block, so
                    // it must be set only after every write above.
                    CmdReqEvt.Set();

                    // The reply gets up to 10 seconds. On a timeout, the mutex is released and
                    // errTimeout is returned without reading anything from the block.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<SlaveStatus>(KsError.errTimeout);
                    }
                    // The reply starts at byte 12, right after the 4-byte Index, with a 64-byte
                    // name field that covers bytes 12 to 75.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // This 64-byte buffer is reused for every field below. Each read overwrites
                    // only its first 2 or 4 bytes, and those are the only bytes the ToUInt16,
                    // ToUInt32 or ToInt32 call looks at.
                    data = new byte[64];
                    SlaveStatus slave = new SlaveStatus();
                    if (slave.Name == null)
                    {
                        slave.Name = "";
                    }
                    CmdMemory.Read(data, 0, 64);
                    // The name is decoded as ASCII, and NUL characters are trimmed from both ends.
                    // For example, 5 letters followed by 59 zero bytes give a 5-character string.
                    slave.Name = new String(Encoding.ASCII.GetChars(data)).Trim('\0');

                    // Four unsigned 4-byte fields follow the name: VendorId at 76, ProductCode at
                    // 80, RevisionNumber at 84 and SerialNumber at 88. BitConverter decodes each
                    // in the machine's own byte order.
                    CmdMemory.Seek(76, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.VendorId = BitConverter.ToUInt32(data, 0);

                    CmdMemory.Seek(80, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.ProductCode = BitConverter.ToUInt32(data, 0);
                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.RevisionNumber = BitConverter.ToUInt32(data, 0);

                    CmdMemory.Seek(88, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.SerialNumber = BitConverter.ToUInt32(data, 0);

                    // SlaveId at 92 and SlotId at 96 are decoded as signed ints, unlike the
                    // unsigned identity fields before them.
                    CmdMemory.Seek(92, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.SlaveId = BitConverter.ToInt32(data, 0);

                    CmdMemory.Seek(96, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.SlotId = BitConverter.ToInt32(data, 0);

                    // Three 2-byte fields come next: PhysAddress at 100, AliasAddress at 102 and
                    // ExplicitId at 104. Bytes 106 and 107 are not read, and the next field starts
                    // at 108.
                    CmdMemory.Seek(100, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 2);
                    slave.PhysAddress = BitConverter.ToUInt16(data, 0);

                    CmdMemory.Seek(102, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 2);
                    slave.AliasAddress = BitConverter.ToUInt16(data, 0);

                    CmdMemory.Seek(104, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 2);
                    slave.ExplicitId = BitConverter.ToUInt16(data, 0);

                    // State at 108 and RequestedState at 112 are 4-byte ints cast straight to
                    // EthercatState, so a number with no named member is kept as that number.
                    CmdMemory.Seek(108, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.State = (EthercatState)BitConverter.ToInt32(data, 0);

                    CmdMemory.Seek(112, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.RequestedState = (EthercatState)BitConverter.ToInt32(data, 0);

                    // InputLength at 116, OutputLength at 120 and CycleTime at 124 are unsigned
                    // 4-byte values.
                    CmdMemory.Seek(116, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.InputLength = BitConverter.ToUInt32(data, 0);

                    CmdMemory.Seek(120, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.OutputLength = BitConverter.ToUInt32(data, 0);

                    CmdMemory.Seek(124, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    slave.CycleTime = BitConverter.ToUInt32(data, 0);

                    // VariableIndexOffset is the last field, 2 bytes at 128, so the decoded reply
                    // ends at byte 129.
                    CmdMemory.Seek(128, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 2);
                    slave.VariableIndexOffset = BitConverter.ToUInt16(data, 0);

                    // Bytes 4 to 7 hold the command's error code. They are read last, into the
                    // same buffer, and become the KsError of the result.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The slave is returned together with the error code, whatever that code is.
                    // Because the block was zeroed first, a field the other side did not write
                    // comes back as zero.
                    return new KsReturn<SlaveStatus>((KsError)BitConverter.ToInt32(data, 0), slave);
                }
                catch
                {
                    // Any exception raised while using the stream ends here. The mutex is released
                    // and errFailed is returned with no slave data.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<SlaveStatus>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads Length bytes from the registers of slave SlaveId, starting at Offset. The three
        /// parameters are 4-byte ints, 12 bytes in total.
        /// </summary>
        public KsCommandStatus<byte[]> ReadSlaveRegister(int SlaveId, int Offset, int Length)
        {
            var offset = new MemoryOffset();
            return LockExecute<KsCommandStatus<byte[]>>(KsFunctions.fctReadSlaveRegister, () =>
            {
                SetParam(offset, BitConverter.GetBytes(SlaveId));
                SetParam(offset, BitConverter.GetBytes(Offset));
                SetParam(offset, BitConverter.GetBytes(Length));
            }, () =>
            {
                // The reply is read as a 56-byte status block that follows the parameters; a read
                // that is done has its Length bytes of register data after it, at 76.
                var ret = new KsCommandStatus<byte[]>(GetParam(offset, 56));
                // Register data is read only when the status reports Done. Otherwise Value is not
                // assigned here and nothing after the status is read.
                if (ret.Done)
                    ret.Value = GetParam(offset, Length);
                return ret;
            }, ksErr =>
            {
                // An error becomes a status carrying that error code, with no register data.
                return new KsCommandStatus<byte[]>(ksErr);
            });
        }

        /// <summary>
        /// Writes Data to the registers of slave SlaveId at Offset. The byte count sent is
        /// Data.Length as a 4-byte int, so the caller passes no separate length.
        /// </summary>
        public KsCommandStatus WriteSlaveRegister(int SlaveId, int Offset, byte[] Data)
        {
            var offset = new MemoryOffset();
            return LockExecute<KsCommandStatus<byte[]>>(KsFunctions.fctWriteSlaveRegister, () =>
            {
                SetParam(offset, BitConverter.GetBytes(SlaveId));
                SetParam(offset, BitConverter.GetBytes(Offset));
                SetParam(offset, BitConverter.GetBytes(Data.Length));
                // The payload does not follow the count directly. It starts at 76, which is 20
                // plus the 56-byte status block read back below, so the data sits just past where
                // the status is expected.
                offset.Offset = 76;
                SetParam(offset, Data);
            }, () =>
            {
                // Writing Data moved the offset past the payload, so it is set back to 20. That is
                // the same position WriteSlaveEEprom reads its status from, after its three 4-byte
                // parameters.
                offset.Offset = 20;
                return new KsCommandStatus<byte[]>(GetParam(offset, 56));
            }, ksErr =>
            {
                return new KsCommandStatus<byte[]>(ksErr);
            });
        }

        /// <summary>
        /// Reads a 4-byte value from the EEPROM of slave SlaveId at Offset. The parameters are two
        /// 4-byte ints.
        /// </summary>
        public KsCommandStatus<uint> ReadSlaveEEprom(int SlaveId, int Offset)
        {
            var offset = new MemoryOffset();
            return LockExecute<KsCommandStatus<uint>>(KsFunctions.fctReadSlaveEEprom, () =>
            {
                SetParam(offset, BitConverter.GetBytes(SlaveId));
                SetParam(offset, BitConverter.GetBytes(Offset));
            }, () =>
            {
                // Both GetParam calls share offset, so the 4-byte value is taken before the
                // 56-byte status. This is the reverse of the order in ReadSlaveRegister.
                var value = BitConverter.ToUInt32(GetParam(offset, 4), 0);
                var ret = new KsCommandStatus<uint>(GetParam(offset, 56));
                // The value is stored whether or not the status reports Done.
                ret.Value = value;
                return ret;
            }, ksErr =>
            {
                return new KsCommandStatus<uint>(ksErr);
            });
        }

        /// <summary>
        /// Follows the same hand-written exchange as GetSlaveById, with three 4-byte parameters:
        /// SlaveId at 8, Offset at 12 and Data at 16.
        /// </summary>
        public KsCommandStatus WriteSlaveEEprom(int SlaveId, int Offset, uint Data)
        {
            /// <snippetAPIData>
            ///             <signature/><daccess cy_ecat="9" cz_skip="" cl_odesys="9"/><ins/><del/></member>
            ///         <member id="ReadSlaveAlias">
            /// </snippetAPIData>
            if (SubsystemIsRunningInt(false).Value == false)
            {
                // Nothing is written to the block while the subsystem is stopped.
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                // A busy link is reported after 1000 ms, before the block is changed.
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    var data = BitConverter.GetBytes((int)KsFunctions.fctWriteSlaveEEprom);
                    // The whole block is zeroed before the function code is written at 0, as in
                    // GetSlaveById.
                    var data1 = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data1, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Offset);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // Data is a uint, so BitConverter gives exactly 4 bytes, which fill bytes 16
                    // to 19.
                    data = BitConverter.GetBytes(Data);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Any stale acknowledgement is cleared before the request is signalled, so the
                    // wait below belongs to this request.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    // A missing answer after 10 seconds releases the mutex and gives errTimeout.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status is decoded straight from the stream starting at byte 20, the
                    // first byte after the parameters.
                    KsCommandStatus s = new KsCommandStatus(CmdMemory, 20);

                    CmdMutex.ReleaseMutex();
                    return s;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    // A failure while using the stream still releases the mutex before errFailed
                    // is returned.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// SlaveId at byte 8 is the only parameter. In the reply, the 2-byte alias is at 12 and the
        /// status at 16.
        /// </summary>
        public KsCommandStatus<ushort> ReadSlaveAlias(int SlaveId)
        {
            /// <snippetAPIData>
            ///             <signature/><daccess cy_ecat="9" cz_skip="" cl_odesys="9"/></member>
            ///         <member id="WriteSlaveAlias">
            /// </snippetAPIData>
            if (SubsystemIsRunningInt(false).Value == false)
            {
                // A stopped subsystem yields a status with no alias value.
                return new KsCommandStatus<ushort>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus<ushort>(KsError.errLinkBusy);
                }

                try
                {
                    var data = BitConverter.GetBytes((int)KsFunctions.fctReadSlaveAlias);
                    var data1 = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data1, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<ushort>(KsError.errTimeout);
                    }
                    // The status at 16 is decoded first because it decides, through Done, whether
                    // the alias at 12 is read.
                    var ret = new KsCommandStatus<ushort>(CmdMemory, 16);
                    if (ret.Done)
                    {
                        // Only a finished command's alias is read. The 2-byte read overwrites the
                        // first half of the buffer, which still holds SlaveId, and ToUInt16 reads
                        // just those 2 bytes.
                        CmdMemory.Seek(12, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 2);
                        ret.Value = BitConverter.ToUInt16(data, 0);
                    }
                    else
                    {
                        // A command that is not done reports an alias of 0.
                        ret.Value = 0;
                        ret.ValueLength = 2; // so the client will know how much to read to clear it's socket pipe
                    }

                    CmdMutex.ReleaseMutex();
                    return ret;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<ushort>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sets the alias of slave SlaveId. Alias is a ushort, so only 2 bytes are written at 12,
        /// and the status is read at 16.
        /// </summary>
        public KsCommandStatus WriteSlaveAlias(int SlaveId, ushort Alias)
        {
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                // As in the other hand-written methods, a 1000 ms wait for the mutex decides
                // between going ahead and errLinkBusy.
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    var data = BitConverter.GetBytes((int)KsFunctions.fctWriteSlaveAlias);
                    var data1 = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data1, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // BitConverter.GetBytes(ushort) gives 2 bytes. Bytes 14 and 15 keep the zeros
                    // from the clearing write.
                    data = BitConverter.GetBytes(Alias);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    // The 10-second wait and the errTimeout path match the other hand-written
                    // methods.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status block is read at 16, the same place as in ReadSlaveAlias, even
                    // though the parameters end at 14.
                    KsCommandStatus s = new KsCommandStatus(CmdMemory, 16);

                    CmdMutex.ReleaseMutex();
                    return s;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    // Exceptions release the mutex and map to errFailed.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Takes only SlaveId at byte 8, so the status begins at 12, four bytes sooner than in the
        /// alias methods.
        /// </summary>
        public KsCommandStatus ResetSlaveEsc(int SlaveId)
        {
            /// <snippetAPIData>
            ///             <signature/><daccess cy_ecat="9" cz_skip="" cl_odesys="9"/></member>
            ///         <member id="ReloadSlaveEEprom">
            /// </snippetAPIData>
            if (SubsystemIsRunningInt(false).Value == false)
            {
                // A stopped subsystem is reported without taking any lock.
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    var data = BitConverter.GetBytes((int)KsFunctions.fctResetSlaveEsc);
                    var data1 = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The block is cleared first, so only the function code and SlaveId are
                    // non-zero in the request.
                    CmdMemory.Write(data1, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status is read right after the single 4-byte parameter, at 12.
                    KsCommandStatus s = new KsCommandStatus(CmdMemory, 12);

                    CmdMutex.ReleaseMutex();
                    return s;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Has the same layout as ResetSlaveEsc: SlaveId at 8 and the status at 12. Only the
        /// function code differs.
        /// </summary>
        public KsCommandStatus ReloadSlaveEEprom(int SlaveId)
        {
            /// <snippetAPIData>
            ///             <signature/><daccess cy_ecat="9" cz_skip="" cl_odesys="9"/></member>
            /// </interface>
            /// </api>
            if (SubsystemIsRunningInt(false).Value == false)
            {
                // Nothing is sent while the subsystem is stopped.
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    var data = BitConverter.GetBytes((int)KsFunctions.fctReloadSlaveEEprom);
                    var data1 = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data1, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Any stale acknowledgement is cleared before the request is raised.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // As in ResetSlaveEsc, the status is decoded at 12.
                    KsCommandStatus s = new KsCommandStatus(CmdMemory, 12);

                    CmdMutex.ReleaseMutex();
                    return s;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    // Exceptions end with the mutex released and errFailed returned.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
