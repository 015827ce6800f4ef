using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Diagnostics.Contracts;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    partial class Axis : IAxis, ITunable
    {
        #region IAxis implementation

        /// <summary>
        /// Set the value of the virtual axis
        /// </summary>
        /// <param name="virtualAxis"></param>
        public void SetVirtualAxis(VirtualAxis virtualAxis)
        {
            // The virtual axis is sent as the structure returned by GetStruct. An error code
            // throws with this method's name.
            KsError ret = container.motion.SetVirtualAxis(IndexAlias, virtualAxis.GetStruct());
            if (ret != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret);
        }

        #region AXU_Power, AXU_Reset, AXU_SetPosition, AXU_CancelHome

        /// <summary>
        /// Power or unpower an axis
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="enablePositive"></param>
        /// <param name="enableNegative"></param>
        /// <returns></returns>
        public IKsCommand Power(Boolean enable, Boolean enablePositive, Boolean enableNegative)
        {
            // The command methods in this file share one pattern. The call is issued, an error in
            // the returned status throws KsException, and otherwise the status is wrapped so the
            // caller can follow the command.
            KsCommandStatus command = container.motion.PowerAxis(IndexAlias, enable, enablePositive, enableNegative);
            if (command.Error)
                throw new KsException("PowerAxis", command.ErrorId);
            return new KsCommand(container, command);
        }

        /// <summary>
        /// Reset the axis in case of error
        /// </summary>
        /// <returns></returns>
        public IKsCommand Reset()
        {
            KsCommandStatus command = container.motion.ResetAxis(IndexAlias);
            if (command.Error)
                throw new KsException("ResetAxis", command.ErrorId);
            return new KsCommand(container, command);
        }

        /// <summary>
        /// Set an offset on the position of the axis
        /// </summary>
        /// <param name="position"></param>
        /// <param name="relative"></param>
        public void SetPositionOffset(Double position, Boolean relative)
        {
            // Applied with mcImmediately. Nothing is returned, so only the immediate status is
            // checked.
            KsCommandStatus command = container.motion.SetAxisPositionOffset(IndexAlias, position, relative, McExecutionMode.mcImmediately);
            if (command.Error)
                throw new KsException("SetAxisPositionOffset", command.ErrorId);
        }

        /// <summary>
        /// Cancel the home process
        /// </summary>
        public void CancelHome()
        {
            // Cancelling is done as a parameter write of mcCancelHome, with value 0.
            KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcCancelHome, 0, McExecutionMode.mcImmediately);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
        }

        #endregion

        #region AXU_SetControlMode, AXU_SetSlaveHomingMode, AXU_SetSlaveHomeOffset

        /// <summary>
        /// Change the control mode of an axis
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public IKsCommand SetControlMode(McControlMode mode)
        {
            // The mode is sent as its Int32 value. ControlMode changes only on the next
            // UpdateConfiguration.
            KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcControlMode, (Int32)mode, McExecutionMode.mcImmediately);
            if (command.Error)
                throw new KsException("SetControlMode", command.ErrorId);
            return new KsCommand(container, command);
        }

        /// <summary>
        /// Set the internal slave homing configuration
        /// </summary>
        /// <param name="slaveHomingMode"></param>
        /// <returns></returns>
        public IKsCommand SetSlaveHomingMode(Int32 slaveHomingMode)
        {
            // Only the device is written. SlaveHomingMode refreshes on the next
            // UpdateConfiguration.
            KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcSlaveHomingMode, slaveHomingMode, McExecutionMode.mcImmediately);
            if (command.Error)
                throw new KsException("SetSlaveHomingMode", command.ErrorId);
            return new KsCommand(container, command);
        }

        /// <summary>
        /// Set the slave internal home offset
        /// </summary>
        /// <param name="slaveHomeOffset"></param>
        /// <returns></returns>
        public IKsCommand SetSlaveHomeOffset(Double slaveHomeOffset)
        {
            // Only the device is written. SlaveHomeOffset refreshes on the next
            // UpdateConfiguration.
            KsCommandStatus command = container.motion.SetAxisParameter(IndexAlias, McAxisParameter.mcSlaveHomeOffset, slaveHomeOffset, McExecutionMode.mcImmediately);
            if (command.Error)
                throw new KsException("SetSlaveHomeOffset", command.ErrorId);
            return new KsCommand(container, command);
        }

        #endregion

        #region AXU_ReadCustomInput1, AXU_ReadCustomInput2, AXU_WriteCustomOutput1, AXU_WriteCustomOutput2

        /// <summary>
        /// Read an input bit in the EtherCAT user defined area
        /// </summary>
        public UInt32 ReadCustomInput1()
        {
            // The value is returned only when the read reports no error; otherwise this throws.
            KsReturn<UInt32> ret = container.aPI.ReadAxisCustomInput1(IndexAlias);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret.ErrorId);
            return ret.Value;
        }

        /// <summary>
        /// Read an input bit in the EtherCAT user defined area
        /// </summary>
        public UInt32 ReadCustomInput2()
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisCustomInput2(IndexAlias);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret.ErrorId);
            return ret.Value;
        }

        /// <summary>
        /// Write the first UINT32 output bits on the user defined output bits of the EtherCAT slave associated with an axis
        /// </summary>
        /// <param name="value"></param>
        public void WriteCustomOutput1(UInt32 value)
        {
            KsError ret = container.aPI.WriteAxisCustomOutput1(IndexAlias, value);
            if (ret != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret);
        }

        /// <summary>
        /// Write the second UINT32 output bits on the user defined output bits of the EtherCAT slave associated with an axis
        /// </summary>
        /// <param name="value"></param>
        public void WriteCustomOutput2(UInt32 value)
        {
            KsError ret = container.aPI.WriteAxisCustomOutput2(IndexAlias, value);
            if (ret != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret);
        }

        #endregion

        #region AXU_ReadDigitalInput, AXU_WriteDigitalOutput, AXU_ForceDigitalInput

        /// <summary>
        /// Read an input bit in the EtherCAT user defined area at offset 
        /// </summary>
        /// <param name="offset"> Offset between 0 and 31. </param>
        public bool ReadDigitalInput(Int32 offset)
        {
            // Offsets outside 0..31 are rejected before any device call. C# shifts a 32-bit value
            // by the low five bits of the count only, so an offset of 32 would otherwise read bit
            // 0.
            if (offset < 0 || offset >= 32)
            {
                throw new KsException(MethodBase.GetCurrentMethod().Name, KsError.errWrongParameter);
            }
            KsReturn<UInt32> ret = container.aPI.ReadAxisInputs(IndexAlias);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret.ErrorId);

            // Example: inputs 0x24 and offset 2 give (0x24 >> 2) & 1 = 1, which returns true.
            return (((ret.Value >> offset) & (UInt32)1) == (UInt32)1);
        }

        /// <summary>
        /// Write an output bit in the EtherCAT user defined area at offset.
        /// </summary>
        /// <param name="offset"> Offset between 0 and 31. </param>
        /// <param name="value"> Value boolean to send on the EtherCAT slave</param>
        public void WriteDigitalOutput(Int32 offset, Boolean value)
        {
            if (offset < 0 || offset >= 32)
            {
                throw new KsException(MethodBase.GetCurrentMethod().Name, KsError.errWrongParameter);
            }
            // Read-modify-write. The whole outputs word is read so that only the chosen bit
            // changes.
            KsReturn<UInt32> ret = container.aPI.ReadAxisOutputs(IndexAlias);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret.ErrorId);

            // Offset 31 gives int.MinValue, which the unchecked cast turns into 0x80000000.
            // Example: outputs 0x0F, offset 1 and false give 0x0D; true keeps 0x0F.
            UInt32 bit = (UInt32)(1 << offset);
            UInt32 clearOutput = ret.Value & ~bit;

            if (value)
            {
                // The bit was cleared just above, so adding it equals an OR and cannot carry into
                // other bits.
                clearOutput += bit; 
            }

            KsError ret2 = container.aPI.WriteAxisOutputs(IndexAlias, clearOutput);
            if (ret2 != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret2);
        }

        /// <summary>
        /// Force an input bit in the EtherCAT user defined area at offset 
        /// </summary>
        /// <param name="offset"> Offset between 0 and 31. </param>
        /// <param name="value">Value boolean to force on the EtherCAT slave</param>
        public void ForceDigitalInput(Int32 offset, Boolean value)
        {
            if (offset < 0 || offset >= 32)
            {
                throw new KsException(MethodBase.GetCurrentMethod().Name, KsError.errWrongParameter);
            }
            // Same read-modify-write on the input word. The whole word, with its other bits as
            // just read, is passed to ForceAxisInputs.
            KsReturn<UInt32> ret = container.aPI.ReadAxisInputs(IndexAlias);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret.ErrorId);

            UInt32 bit = (UInt32)(1 << offset);
            UInt32 clearInput = ret.Value & ~bit;

            if (value)
            {
                clearInput += bit;
            }

            KsError ret2 = container.aPI.ForceAxisInputs(IndexAlias, clearInput);
            if (ret2 != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, ret2);
        }

        #endregion

        #region MC_DigitalCamSwitch, MC_CancelDigitalCamSwitch

        /// <summary>
        /// The switching depends on the actual position of the master axis. The specified settings are
        /// calculated during switching and then output.
        /// </summary>
        /// <param name="switches">Switch characteristics.</param>
        /// <param name="outputs">Source/designation, corresponding to the switches.</param>
        /// <param name="tracks"> Trigger reference for switches.</param>
        /// <param name="enableMask"> Enable/disable switches. Different meanings depending on the number of switches.
        /// For (nSwitches == 8) the parameter is a byte. Each bit is related to a unique switch.
        /// For (nSwitches == 16) or (nSwitches == 1) the parameter is a BOOLEAN indicating if the mechanism is used.
        /// For any other value of (nSwitches) the parameter is a DWORD. The least significative bits are
        /// used to indicate active switches. Remaining bits are ignored.</param>
        /// <param name="valueSource"> Source of the position value for switch calculation.</param>
        public void DigitalCamSwitch(IList<McCamSwitch> switches, IList<McOutput> outputs, IList<McTrack> tracks, UInt32 enableMask, McSource valueSource)
        {
            // The lists are copied with ToArray, so a null list throws ArgumentNullException
            // before the device call. Here success is judged by ErrorId rather than by Error.
            KsCommandStatus command = container.motion.SetAxisCamSwitch(IndexAlias, switches.ToArray(), outputs.ToArray(), tracks.ToArray(), enableMask, valueSource);
            if (command.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
        }

        /// <summary>
        /// Cancels a running MC_DigitalCamSwitch function block using its axis.
        /// </summary>
        public void CancelDigitalCamSwitch()
        {
            // Cancels by aborting a handle built here rather than one returned earlier. The status
            // is marked active and busy with no error. The handle is a fixed high constant plus
            // Alias times 2^32 plus 1005, built from Alias in both addressing modes. Example:
            // Alias 2 gives 0x0400000200000000 + 1005 = 0x04000002000003ED.
            KsCommandStatus command = container.aPI.AbortCommand(new KsCommandStatus(KsError.errFailed) { Error = false, ErrorId = KsError.errNoError, Active = true, Busy = true, Handle = 0x0400000000000000UL + (UInt64)Alias * 0x100000000UL + 1005UL });
            if (command.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
        }

        #endregion

        /// <summary>
        /// The integrated Cam Switch (digital cam) executes a step function depending on the
        /// position of a master axis.
        /// </summary>
        /// <param name="output"> Specifies the output type and number: digital output, virtual axis</param>
        /// <param name="startPosition">Start position of the first cam in user units.</param>
        /// <param name="cyclicSwitch">Defines the switch characteristics. </param>
        /// <param name="intervalType">Type of length to determine switch interval.</param>
        /// <param name="interval"> Switch interval. Unit is defined by interval_type specification.</param>
        /// <param name="durationType">Type of length to determine switch duration.</param>
        /// <param name="duration"> Switch duration time/period. Unit is defined by duration_type specification.</param>
        /// <param name="valueSource">Source of the position value for switch calculation.</param>
        /// <returns></returns>
        public IKsCommand CyclicSwitch(McOutput output, Double startPosition, McCamSwitch cyclicSwitch,
            McLengthType intervalType, Double interval, McLengthType durationType, Double duration, McSource valueSource)
        {
            // The arguments pass unchanged to the motion layer, and the status is wrapped as a
            // plain KsCommand.
            KsCommandStatus command = container.motion.SetAxisCyclicSwitch(IndexAlias, output, startPosition, cyclicSwitch,
                intervalType, interval, durationType, duration, valueSource);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }

        #region AXU_WriteSdoObject, AXU_ReadSdoObject

        /// <summary>
        /// Each overload turns the value into bytes and passes it with index, subIndex and
        /// completeAccess. BitConverter uses the machine byte order, which is little-endian on x64,
        /// the order CoE objects use.
        /// </summary>
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, Byte value)
        {
            Byte[] datas = new Byte[1];
            datas[0] = value;
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, datas);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        /// <summary>
        /// The cast keeps the two's-complement bits, so -1 goes out as 0xFF.
        /// </summary>
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, SByte value)
        {
            Byte[] datas = new Byte[1];
            datas[0] = (Byte)value;
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, datas);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, UInt16 value)
        {
            // Example: 0x1234 goes out as the bytes 34 12.
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, BitConverter.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, Int16 value)
        {
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, BitConverter.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, UInt32 value)
        {
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, BitConverter.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, Int32 value)
        {
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, BitConverter.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        /// <summary>
        /// A Single is sent as its 4-byte IEEE 754 pattern, so 1.0f goes out as 00 00 80 3F.
        /// </summary>
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, Single value)
        {
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, BitConverter.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, UInt64 value)
        {
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, BitConverter.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, Int64 value)
        {
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, BitConverter.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, Double value)
        {
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, BitConverter.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, Byte[] value)
        {
            // The array is passed as is; its length is the number of bytes written.
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, value);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand WriteSdoObject(UInt16 index, Byte subIndex, Boolean completeAccess, String value, System.Text.Encoding encoding)
        {
            // No terminator or length prefix is added; the object receives exactly
            // encoding.GetBytes(value).
            KsCommandStatus command = container.aPI.WriteAxisSdoObject(IndexAlias, index, subIndex, completeAccess, encoding.GetBytes(value));
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
        public IKsCommand<Byte> ReadSdoByte(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            // The requested length always matches the target type: 1 byte here, 2 for 16-bit
            // reads, 4 for 32-bit and Single, and 8 for 64-bit and Double.
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 1);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<Byte>(container, command);
        }
        public IKsCommand<SByte> ReadSdoSByte(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 1);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<SByte>(container, command);
        }
        public IKsCommand<UInt16> ReadSdoUInt16(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 2);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<UInt16>(container, command);
        }
        public IKsCommand<Int16> ReadSdoInt16(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 2);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<Int16>(container, command);
        }
        public IKsCommand<UInt32> ReadSdoUInt32(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 4);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<UInt32>(container, command);
        }
        public IKsCommand<Int32> ReadSdoInt32(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 4);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<Int32>(container, command);
        }
        public IKsCommand<Single> ReadSdoSingle(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 4);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<Single>(container, command);
        }
        public IKsCommand<UInt64> ReadSdoUInt64(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 8);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<UInt64>(container, command);
        }
        public IKsCommand<Int64> ReadSdoInt64(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 8);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<Int64>(container, command);
        }
        public IKsCommand<Double> ReadSdoDouble(UInt16 index, Byte subIndex, Boolean completeAccess)
        {
            KsCommandStatus<Byte[]> command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, 8);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<Double>(container, command);
        }
        public IKsCommand<Byte[]> ReadSdoBuffer(UInt16 index, Byte subIndex, Boolean completeAccess, Int32 length = 64)
        {
            // The default is 64 bytes. Pass a larger length for longer objects.
            KsCommandStatus command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, length);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<Byte[]>(container, command);
        }
        public IKsCommand<String> ReadSdoString(UInt16 index, Byte subIndex, Boolean completeAccess, System.Text.Encoding encoding, Int32 length = 64)
        {
            KsCommandStatus command = container.aPI.ReadAxisSdoObject(IndexAlias, index, subIndex, completeAccess, length);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<String>(container, command, encoding);
        }
        #endregion

        #region MC_Home, MC_Halt, MC_Stop

        public IHomeCommand Home(Double position, Double velocity, Double endVelocity, Double acceleration, Double deceleration, Double jerk, McDirection direction, McHomingMode homingMode)
        {
            // The motion call comes first. The returned command object is built from its status
            // plus the same arguments, and only when the call reported no error.
            KsCommandStatus command = container.motion.HomeAxis(IndexAlias, position, velocity, endVelocity, acceleration, deceleration, jerk, direction, homingMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new HomeCommand(container, command, position, velocity, endVelocity, acceleration, deceleration, jerk, direction, homingMode);
        }

        public IHaltCommand Halt(Double deceleration, Double jerk, McBufferMode bufferMode)
        {
            // Halt takes a buffer mode. Stop below has none.
            KsCommandStatus command = container.motion.HaltAxis(IndexAlias, deceleration, jerk, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new HaltCommand(container, command, deceleration, jerk, bufferMode);
        }

        public IStopCommand Stop(Double deceleration, Double jerk)
        {
            KsCommandStatus command = container.motion.StopAxis(IndexAlias, deceleration, jerk);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new StopCommand(container, command, deceleration, jerk);
        }

        #endregion

        #region MC_MoveAbsolute, MC_MoveRelative, MC_MoveAdditive, MC_MoveVelocity

        public IMoveAbsoluteCommand MoveAbsolute(Double position, Double velocity, Double acceleration, Double deceleration, Double jerk, McDirection direction, McBufferMode bufferMode)
        {
            // The arguments pass unchanged; their units follow the axis configuration.
            KsCommandStatus command = container.motion.MoveAxisAbsolute(IndexAlias, position, velocity, acceleration, deceleration, jerk, direction, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new MoveAbsoluteCommand(container, command, position, velocity, acceleration, deceleration, jerk, direction, bufferMode);
        }

        public IMoveRelativeCommand MoveRelative(Double distance, Double velocity, Double acceleration, Double deceleration, Double jerk, McBufferMode bufferMode)
        {
            KsCommandStatus command = container.motion.MoveAxisRelative(IndexAlias, distance, velocity, acceleration, deceleration, jerk, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new MoveRelativeCommand(container, command, distance, velocity, acceleration, deceleration, jerk, bufferMode);
        }

        public IMoveAdditiveCommand MoveAdditive(Double distance, Double velocity, Double acceleration, Double deceleration, Double jerk, McBufferMode bufferMode)
        {
            // Takes the same arguments as MoveRelative and differs only in the motion call it
            // makes.
            KsCommandStatus command = container.motion.MoveAxisAdditive(IndexAlias, distance, velocity, acceleration, deceleration, jerk, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new MoveAdditiveCommand(container, command, distance, velocity, acceleration, deceleration, jerk, bufferMode);
        }

        public IMoveVelocityCommand MoveVelocity(Double velocity, Double acceleration, Double deceleration, Double jerk, McDirection direction, McBufferMode bufferMode)
        {
            // Takes no position or distance; the direction is passed alongside the velocity.
            KsCommandStatus command = container.motion.MoveAxisVelocity(IndexAlias, velocity, acceleration, deceleration, jerk, direction, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new MoveVelocityCommand(container, command, velocity, acceleration, deceleration, jerk, direction, bufferMode);
        }
        #endregion

        #region MC_JogOpen, MC_InchOpen

        public IJogCommand Jog(Double velocity, Double acceleration, Double deceleration, Double jerk, McDirection direction)
        {
            // Jog has no distance argument. Inch below adds one.
            KsCommandStatus command = container.motion.JogAxis(IndexAlias, velocity, acceleration, deceleration, jerk, direction);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new JogCommand(container, command, velocity, acceleration, deceleration, jerk, direction);
        }

        public IInchCommand Inch(Double distance, Double velocity, Double acceleration, Double deceleration, Double jerk, McDirection direction)
        {
            KsCommandStatus command = container.motion.InchAxis(IndexAlias, distance, velocity, acceleration, deceleration, jerk, direction);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new InchCommand(container, command, distance, velocity, acceleration, deceleration, jerk, direction);
        }
        #endregion

        #region MC_TestAxis

        /// <summary>
        /// This function block is used for testing movements in the mode mcModeManual. It is used to modify
        /// the output of the control loop, so no position control is performed.
        /// </summary>
        /// <returns></returns>
        public ITestCommand Test(Double amplitude)
        {
            // The amplitude passes unchanged to TestAxis.
            KsCommandStatus command = container.motion.TestAxis(IndexAlias, amplitude);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new TestCommand(container, command, amplitude);
        }

        #endregion

        #region ITunable

        /// <summary>
        /// Starts the runtime's auto-tuning of the axis' control loop (TuneAxisPid) with the given moves and targets.
        /// </summary>
        public ITuningCommand Tune(int loopType, bool SingleDirection, bool TcurveReversed, double TcurveDis, double TcurveVel, double TcurveAcc, double TcurveDec, double TargetOvershoot, double TargetTime)
        {
            KsCommandStatus command = ((IMotionInternal)container.motion).TuneAxisPid(IndexAlias, loopType, SingleDirection, TcurveReversed, TcurveDis, TcurveVel, TcurveAcc, TcurveDec, TargetOvershoot, TargetTime);
            if (command.Error)
                throw new KsException("TuneAxisPid", command.ErrorId);
            return new TuningCommand(container, command, IndexAlias, loopType, SingleDirection, TcurveReversed, TcurveDis, TcurveVel, TcurveAcc, TcurveDec, TargetOvershoot, TargetTime);
        }

        #endregion

        #region MC_MoveContinuousAbsolute, MC_MoveContinuousRelative
        /// <summary>
        /// Starts a continuous movement of the axis to an absolute position.
        /// </summary>
        /// <param name="position">Absolute position value. Unit is defined by the axis configuration.</param>
        /// <param name="velocity">Velocity of motion. Unit is defined by the axis configuration.</param>
        /// <param name="endVelocity"> Velocity of motion at the final end position. Unit is defined by the axis configuration.</param>
        /// <param name="acceleration">Acceleration rate. Unit is defined by the axis configuration.</param>
        /// <param name="deceleration">Deceleration rate. Unit is defined by the axis configuration.</param>
        /// <param name="jerk">Jerk value. Unit is defined by the axis configuration.</param>
        /// <param name="direction">Type of direction.</param>
        /// <param name="bufferMode">Settings for command buffering.</param>
        public IMoveContinuousAbsoluteCommand MoveContinuousAbsolute(Double position, Double velocity, Double endVelocity, Double acceleration, Double deceleration, Double jerk, McDirection direction, McBufferMode bufferMode)
        {
            KsCommandStatus command = container.motion.MoveAxisContinuousAbsolute(IndexAlias, position, velocity, endVelocity, acceleration, deceleration, jerk, direction, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new MoveContinuousAbsoluteCommand(container, command, position, velocity, endVelocity, acceleration, deceleration, jerk, direction, bufferMode);
        }
        /// <summary>
        /// Starts a continuous movement of the axis by a relative position.
        /// </summary>
        /// <param name="distance">Relative position value. Unit is defined by the axis configuration.</param>
        /// <param name="velocity">Velocity of motion. Unit is defined by the axis configuration.</param>
        /// <param name="endVelocity">Velocity of motion at the final end position. Unit is defined by the axis configuration.</param>
        /// <param name="acceleration">Acceleration rate. Unit is defined by the axis configuration.</param>
        /// <param name="deceleration">Deceleration rate. Unit is defined by the axis configuration.</param>
        /// <param name="jerk">Jerk value. Unit is defined by the axis configuration.</param>
        /// <param name="bufferMode">Settings for command buffering.</param>
        public IMoveContinuousRelativeCommand MoveContinuousRelative(Double distance, Double velocity, Double endVelocity, Double acceleration, Double deceleration, Double jerk, McBufferMode bufferMode)
        {
            KsCommandStatus command = container.motion.MoveAxisContinuousRelative(IndexAlias, distance, velocity, endVelocity, acceleration, deceleration, jerk, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new MoveContinuousRelativeCommand(container, command, distance, velocity, endVelocity, acceleration, deceleration, jerk, bufferMode);
        }
        #endregion

        #region MC_CamIn, MC_GearIn, MC_GearInPos

        /// <summary>
        /// Used to couple an axis (slave) to the motion of another axis (master) using a mechanical cam definition.
        /// </summary>
        /// <param name="master">Specifies the master axis for synchronization.</param>
        /// <param name="table">Reference to the table to be used.</param>
        /// <param name="permanent">if true, the coupling will remain active permanently.</param>
        /// <param name="masterOffset">Is applied only in case startMode == mcStartAtMasterPos. </param>
        /// <param name="slaveOffset"> Is directly translated (without scaling) into slave position</param>
        /// <param name="masterScaling">This is a factor to be applied to the master position before lookup</param>
        /// <param name="slaveScaling">This is a factor to be applied to lookup result before slave position</param>
        /// <param name="startMode">Mode of slave position reference calculation when Cam gets active</param>
        /// <param name="startParameter">Additional parameter when starting the cam</param>
        /// <param name="masterValueSource">Source of the position value for switch calculation.</param>
        /// <param name="bufferMode">Settings for command buffering.</param>
        public ICamCommand Cam(IAxis master, ICamTable table, Boolean permanent, Double masterOffset, Double slaveOffset, Double masterScaling, Double slaveScaling, McCamStartMode startMode, Double startParameter, McSource masterValueSource, McBufferMode bufferMode)
        {
            // The master is addressed by its own IndexAlias and passed first; this axis follows as
            // the slave. The cam table is passed by its Index.
            KsCommandStatus command = container.motion.SetAxisCam(master.IndexAlias, IndexAlias, permanent, masterOffset, slaveOffset, 
                masterScaling, slaveScaling, startMode, startParameter, masterValueSource, 
                table.Index, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new CamCommand(container, command, master, table, permanent, masterOffset, slaveOffset, masterScaling, slaveScaling, startMode,
                startParameter, masterValueSource, bufferMode);
        }

        /// <summary>
        /// Used to couple an axis (slave) to the motion of another axis (master) using a gear ratio.
        /// </summary>
        /// <param name="master">The master axis to synchronize with.</param>
        /// <param name="permanent">if true, the coupling will remain active permanently.</param>
        /// <param name="ratio">Gear ratio between master and slave.</param>
        /// <param name="masterValueSource">Specifies the source of the master position.</param>
        /// <param name="acceleration">Acceleration rate. Unit is defined by the axis configuration.</param>
        /// <param name="deceleration">Deceleration rate. Unit is defined by the axis configuration.</param>
        /// <param name="jerk">Jerk value. Unit is defined by the axis configuration.</param>
        /// <param name="bufferMode">Settings for command buffering.</param>
        public IGearCommand Gear(IAxis master, Boolean permanent, Double ratio, McSource masterValueSource, Double acceleration, Double deceleration, Double jerk, McBufferMode bufferMode)
        {
            // Same argument order as Cam: master first, then this axis as the slave.
            KsCommandStatus command = container.motion.SetAxisGear(master.IndexAlias, IndexAlias, permanent, ratio, masterValueSource, acceleration, deceleration, jerk, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new GearCommand(container, command, master, permanent, ratio, masterValueSource, acceleration, deceleration, jerk, bufferMode);
        }

        /// <summary>
        /// Used to couple an axis (slave) to the motion of another axis (master) using a gear ratio.
        /// </summary>
        /// <param name="master">Specifies the master axis for synchronization.</param>
        /// <param name="permanent">if true, the coupling will remain active permanently.</param>
        /// <param name="ratio">Gear ratio between master and slave.</param>
        /// <param name="masterValueSource">Specifies the source of the master position.</param>
        /// <param name="masterSyncPosition">Master position at which synchronization shall be reached.
        /// Position in range (0 .. one motion cycle of the master)</param>
        /// <param name="slaveSyncPosition">slave position at which synchronization shall be reached.
        /// Position in range (0 .. one motion cycle of the master)</param>
        /// <param name="syncMode">Synchronization direction.</param>
        /// <param name="masterStartDistance">distance in which the master will travel to synchronize
        /// the slave. If (0), synchronisation will not be done in this block, but
        /// depending on the next MC_BufferMode. </param>
        /// <param name="velocity">Velocity to be applied to the slave axis
        /// when adjusting to the master. Unit is defined by the axis configuration.</param>
        /// <param name="acceleration">Acceleration to be applied to the slave axis when
        /// adjusting to the master. Unit is defined by the axis configuration.</param>
        /// <param name="deceleration">Deceleration to be applied to the slave axis when
        /// adjusting to the master. Unit is defined by the axis configuration.</param>
        /// <param name="jerk">Jerk value to be applied to the slave axis when adjusting to the
        /// master. Unit is defined by the axis configuration.</param>
        /// <param name="bufferMode">Settings for command buffering. The only buffer mode supported
        /// is mcAborting mode.</param>
        /// <returns></returns>
        public IGearInPosCommand GearInPos(IAxis master, Boolean permanent, Double ratio, McSource masterValueSource, Double masterSyncPosition, Double slaveSyncPosition, McSyncMode syncMode, Double masterStartDistance, Double velocity, Double acceleration, Double deceleration, Double jerk, McBufferMode bufferMode)
        {
            // bufferMode is passed unchanged, with no local check against the supported mode.
            KsCommandStatus command = container.motion.SetAxisGearInPos(master.IndexAlias, IndexAlias, permanent, ratio, masterValueSource, masterSyncPosition, slaveSyncPosition,
                syncMode, masterStartDistance, velocity, acceleration, deceleration, jerk, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);

            return new GearInPosCommand(container, command, master, permanent, ratio, masterValueSource, masterSyncPosition, slaveSyncPosition,
                syncMode, masterStartDistance, velocity, acceleration, deceleration, jerk, bufferMode);
        }

        #endregion

		#region MC_TouchProbe_AbortTrigger

        /// <summary>
        /// Enable a trigger input for a capturing the exact position where an axis is
        /// touching an object. There are 2 trigger inputs, and this command will trigger one of them
        /// </summary>
        /// <param name="triggerInput">Select the probe input among two</param>
        /// <param name="windowOnly">Capture only inside the windows</param>
        /// <param name="firstPosition">The first position of the window</param>
        /// <param name="lastPosition">The last position of the window</param>
        /// <returns></returns>
        public IKsCommand<Double> TouchProbe(McProbeTrigger triggerInput, Boolean windowOnly, Double firstPosition, Double lastPosition)
        {
            // firstPosition and lastPosition are passed even when windowOnly is false.
            KsCommandStatus<Double> command = container.motion.SetAxisTouchProbe(IndexAlias, triggerInput, windowOnly, firstPosition, lastPosition);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand<Double>(container, command);
        }

        /// <summary>
        /// Make the axis wait for a trigger input.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="bufferMode"></param>
        /// <returns></returns>
        public IKsCommand WaitForTrigger(Int32 index, McBufferMode bufferMode)
        {
            // index selects the trigger the axis waits for and passes unchanged.
            KsCommandStatus command = container.motion.AxisWaitForTrigger(IndexAlias, index, bufferMode);
            if (command.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, command.ErrorId);
            return new KsCommand(container, command);
        }
		#endregion

        /// <summary>
        /// Write an EtherCAT output bit
        /// </summary>
        /// <param name="bitOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 bitOffset, Boolean value)
        {
            // The overload is chosen by the value's static type. A literal 5 binds to the Int32
            // overload and writes four bytes, while true writes one bit. bitOffset counts bits;
            // the other overloads take byte offsets.
            KsError ret = container.aPI.WriteAxisOutputBit(IndexAlias, bitOffset, value);
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputBit", ret);
        }
        /// <summary>
        /// Write an EtherCAT output byte
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, Byte value)
        {
            KsError ret = container.aPI.WriteAxisOutputByte(IndexAlias, byteOffset, value);
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputByte", ret);
        }
        /// <summary>
        /// Write an EtherCAT output byte
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, SByte value)
        {
            // The cast keeps the bits, so -2 is written as 0xFE.
            KsError ret = container.aPI.WriteAxisOutputByte(IndexAlias, byteOffset, (Byte)value);
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputByte", ret);
        }
        /// <summary>
        /// Write an EtherCAT output word (16 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, UInt16 value)
        {
            KsError ret = container.aPI.WriteAxisOutputWord(IndexAlias, byteOffset, value);
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputWord", ret);
        }
        /// <summary>
        /// Write an EtherCAT output word (16 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, Int16 value)
        {
            // Reinterpreted through bytes, not converted: -1 is written as 0xFFFF.
            KsError ret = container.aPI.WriteAxisOutputWord(IndexAlias, byteOffset, BitConverter.ToUInt16(BitConverter.GetBytes(value), 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputWord", ret);
        }
        /// <summary>
        /// Write an EtherCAT output dword (32 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, UInt32 value)
        {
            KsError ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset, value);
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
        }
        /// <summary>
        /// Write an EtherCAT output dword (32 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, Int32 value)
        {
            // Reinterpreted through bytes: -1 is written as 0xFFFFFFFF.
            KsError ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
        }
        /// <summary>
        /// Write an EtherCAT output dword (32 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, Single value)
        {
            // The bit pattern is written, not the number: 1.0f goes out as 0x3F800000.
            KsError ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
        }
        /// <summary>
        /// Write an EtherCAT output (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, UInt64 value)
        {
            // A 64-bit value is split into two dwords. Bytes 0-3 go to byteOffset and bytes 4-7 to
            // byteOffset+4, which keeps little-endian order in the image. Example:
            // 0x1122334455667788 writes 0x55667788, then 0x11223344. If the second write fails,
            // the first half is already written.
            var high = new Byte[4];
            var low = new Byte[4];
            Array.Copy(BitConverter.GetBytes(value), 0, low, 0, 4);
            Array.Copy(BitConverter.GetBytes(value), 4, high, 0, 4);

            KsError ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(low, 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
            ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset+4, BitConverter.ToUInt32(high, 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
        }
        /// <summary>
        /// Write an EtherCAT output (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, Int64 value)
        {
            // Same split as the UInt64 overload; -1 writes 0xFFFFFFFF to both halves.
            var high = new Byte[4];
            var low = new Byte[4];
            Array.Copy(BitConverter.GetBytes(value), 0, low, 0, 4);
            Array.Copy(BitConverter.GetBytes(value), 4, high, 0, 4);

            KsError ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(low, 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
            ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset+4, BitConverter.ToUInt32(high, 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
        }
        /// <summary>
        /// Write an EtherCAT output (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteOutput(Int32 byteOffset, Double value)
        {
            // Same split of the IEEE 754 pattern: 1.0 writes 0 at byteOffset and 0x3FF00000 at
            // byteOffset+4.
            var high = new Byte[4];
            var low = new Byte[4];
            Array.Copy(BitConverter.GetBytes(value), 0, low, 0, 4);
            Array.Copy(BitConverter.GetBytes(value), 4, high, 0, 4);

            KsError ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(low, 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
            ret = container.aPI.WriteAxisOutputDWord(IndexAlias, byteOffset+4, BitConverter.ToUInt32(high, 0));
            if (ret != KsError.errNoError)
                throw new KsException("WriteAxisOutputDWord", ret);
        }

        /// <summary>
        /// Read an EtherCat output bit
        /// </summary>
        /// <param name="bitOffset"></param>
        /// <returns></returns>
        public Boolean ReadOutputBool(Int32 bitOffset)
        {
            // bitOffset counts bits; the other read methods take byte offsets.
            KsReturn<Boolean> ret = container.aPI.ReadAxisOutputBit(IndexAlias, bitOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputBit", ret.ErrorId);
            return ret.Value;
        }
        /// <summary>
        /// Read an EtherCat output byte
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Byte ReadOutputByte(Int32 byteOffset)
        {
            KsReturn<Byte> ret = container.aPI.ReadAxisOutputByte(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputByte", ret.ErrorId);
            return ret.Value;
        }
        /// <summary>
        /// Read an EtherCat output byte
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public SByte ReadOutputSByte(Int32 byteOffset)
        {
            KsReturn<Byte> ret = container.aPI.ReadAxisOutputByte(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputByte", ret.ErrorId);
            // The cast keeps the bits, so 0xFE reads as -2.
            return (SByte)ret.Value;
        }
        /// <summary>
        /// Read an EtherCat output word (16 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public UInt16 ReadOutputUInt16(Int32 byteOffset)
        {
            KsReturn<UInt16> ret = container.aPI.ReadAxisOutputWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputWord", ret.ErrorId);
            return ret.Value;
        }
        /// <summary>
        /// Read an EtherCat output word (16 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Int16 ReadOutputInt16(Int32 byteOffset)
        {
            KsReturn<UInt16> ret = container.aPI.ReadAxisOutputWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputWord", ret.ErrorId);
            // Reinterpreted through bytes: 0xFFFF reads as -1.
            return BitConverter.ToInt16(BitConverter.GetBytes(ret.Value), 0);
        }
        /// <summary>
        /// Read an EtherCat output (32 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public UInt32 ReadOutputUInt32(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            return ret.Value;
        }
        /// <summary>
        /// Read an EtherCat output (32 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Int32 ReadOutputInt32(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            // Reinterpreted through bytes: 0xFFFFFFFF reads as -1.
            return BitConverter.ToInt32(BitConverter.GetBytes(ret.Value), 0);
        }
        /// <summary>
        /// Read an EtherCat output (32 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Single ReadOutputSingle(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            // The dword is taken as an IEEE 754 pattern, so 0x3F800000 reads as 1.0f.
            return BitConverter.ToSingle(BitConverter.GetBytes(ret.Value), 0);
        }
        /// <summary>
        /// Read an EtherCat output (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public UInt64 ReadOutputUInt64(Int32 byteOffset)
        {
            // The two halves come from two separate reads, low first at byteOffset, then high at
            // byteOffset+4.
            KsReturn<UInt32> ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            var low = BitConverter.GetBytes(ret.Value);
            ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset+4);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            var high = BitConverter.GetBytes(ret.Value);
            // The low bytes come first, matching the WriteOutput split. Example: low 0x55667788
            // and high 0x11223344 give 0x1122334455667788.
            return BitConverter.ToUInt64(low.Concat(high).ToArray(), 0);
        }
        /// <summary>
        /// Read an EtherCat output (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Int64 ReadOutputInt64(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            var low = BitConverter.GetBytes(ret.Value);
            ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset+4);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            var high = BitConverter.GetBytes(ret.Value);
            // Same two-read assembly as ReadOutputUInt64, reinterpreted as signed.
            return BitConverter.ToInt64(low.Concat(high).ToArray(), 0);
        }
        /// <summary>
        /// Read an EtherCat output (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Double ReadOutputDouble(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            var low = BitConverter.GetBytes(ret.Value);
            ret = container.aPI.ReadAxisOutputDWord(IndexAlias, byteOffset+4);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisOutputDWord", ret.ErrorId);
            var high = BitConverter.GetBytes(ret.Value);
            // Same two-read assembly; low 0 and high 0x3FF00000 give 1.0.
            return BitConverter.ToDouble(low.Concat(high).ToArray(), 0);
        }

        /// <summary>
        /// Force an EtherCat input bit
        /// </summary>
        /// <param name="bitOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 bitOffset, Boolean value)
        {
            // As with WriteOutput, the overload follows the value's static type, so a plain
            // integer literal forces four bytes. bitOffset counts bits.
            KsError ret = container.aPI.ForceAxisInputBit(IndexAlias, bitOffset, value);
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputBit", ret);
        }
        /// <summary>
        /// Force an EtherCat input word
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, UInt16 value)
        {
            KsError ret = container.aPI.ForceAxisInputWord(IndexAlias, byteOffset, value);
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputWord", ret);
        }
        /// <summary>
        /// Force an EtherCat input byte
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, Byte value)
        {
            KsError ret = container.aPI.ForceAxisInputByte(IndexAlias, byteOffset, value);
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputByte", ret);
        }
        /// <summary>
        /// Force an EtherCat input byte
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, SByte value)
        {
            // The cast keeps the bits, so -2 is forced as 0xFE.
            KsError ret = container.aPI.ForceAxisInputByte(IndexAlias, byteOffset, (Byte)value);
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputByte", ret);
        }
        /// <summary>
        /// Force an EtherCat input word
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, Int16 value)
        {
            // Reinterpreted through bytes: -1 is forced as 0xFFFF.
            KsError ret = container.aPI.ForceAxisInputWord(IndexAlias, byteOffset, BitConverter.ToUInt16(BitConverter.GetBytes(value), 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputWord", ret);
        }
        /// <summary>
        /// Force an EtherCat input dword
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, UInt32 value)
        {
            KsError ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset, value);
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
        }
        /// <summary>
        /// Force an EtherCat input dword
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, Int32 value)
        {
            // Reinterpreted through bytes: -1 is forced as 0xFFFFFFFF.
            KsError ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
        }
        /// <summary>
        /// Force an EtherCat input dword
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, Single value)
        {
            // The IEEE 754 pattern is forced, so 1.0f becomes 0x3F800000.
            KsError ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
        }
        /// <summary>
        /// Force an EtherCat input (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, UInt64 value)
        {
            // Split into two separate forces: the low dword at byteOffset, the high dword at
            // byteOffset+4. If the second fails, the first half is already forced.
            var high = new Byte[4];
            var low = new Byte[4];
            Array.Copy(BitConverter.GetBytes(value), 0, low, 0, 4);
            Array.Copy(BitConverter.GetBytes(value), 4, high, 0, 4);

            KsError ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(low, 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
            ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset+4, BitConverter.ToUInt32(high, 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
        }
        /// <summary>
        /// Force an EtherCat input (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, Int64 value)
        {
            // Same split as the UInt64 overload, applied to the two's-complement bytes.
            var high = new Byte[4];
            var low = new Byte[4];
            Array.Copy(BitConverter.GetBytes(value), 0, low, 0, 4);
            Array.Copy(BitConverter.GetBytes(value), 4, high, 0, 4);

            KsError ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(low, 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
            ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset+4, BitConverter.ToUInt32(high, 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
        }
        /// <summary>
        /// Force an EtherCat input (64 bits)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void ForceInput(Int32 byteOffset, Double value)
        {
            // Same split of the IEEE 754 pattern; 1.0 forces 0 and then 0x3FF00000.
            var high = new Byte[4];
            var low = new Byte[4];
            Array.Copy(BitConverter.GetBytes(value), 0, low, 0, 4);
            Array.Copy(BitConverter.GetBytes(value), 4, high, 0, 4);

            KsError ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset, BitConverter.ToUInt32(low, 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
            ret = container.aPI.ForceAxisInputDWord(IndexAlias, byteOffset+4, BitConverter.ToUInt32(high, 0));
            if (ret != KsError.errNoError)
                throw new KsException("ForceAxisInputDWord", ret);
        }

        /// <summary>
        /// Read an input bit
        /// </summary>
        /// <param name="bitOffset"></param>
        /// <returns></returns>
        public Boolean ReadInputBool(Int32 bitOffset)
        {
            // bitOffset counts bits; the other input reads take byte offsets.
            KsReturn<Boolean> ret = container.aPI.ReadAxisInputBit(IndexAlias, bitOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputBit", ret.ErrorId);
            return ret.Value;
        }
        /// <summary>
        /// Read an input byte
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Byte ReadInputByte(Int32 byteOffset)
        {
            KsReturn<Byte> ret = container.aPI.ReadAxisInputByte(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputByte", ret.ErrorId);
            return ret.Value;
        }
        /// <summary>
        /// Read an input byte
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public SByte ReadInputSByte(Int32 byteOffset)
        {
            KsReturn<Byte> ret = container.aPI.ReadAxisInputByte(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputByte", ret.ErrorId);
            // The cast keeps the bits, so 0xFE reads as -2.
            return (SByte)ret.Value;
        }
        /// <summary>
        /// Read an UInt16 input word
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public UInt16 ReadInputUInt16(Int32 byteOffset)
        {
            KsReturn<UInt16> ret = container.aPI.ReadAxisInputWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputWord", ret.ErrorId);
            return ret.Value;
        }
        /// <summary>
        /// Read an Int16 input word
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Int16 ReadInputInt16(Int32 byteOffset)
        {
            KsReturn<UInt16> ret = container.aPI.ReadAxisInputWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputWord", ret.ErrorId);
            // Reinterpreted through bytes: 0xFFFF reads as -1.
            return BitConverter.ToInt16(BitConverter.GetBytes(ret.Value), 0);
        }
        /// <summary>
        /// Read an UInt32 input dword
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public UInt32 ReadInputUInt32(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            return ret.Value;
        }
        /// <summary>
        /// Read an Int32 input dword
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Int32 ReadInputInt32(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            // Reinterpreted through bytes: 0xFFFFFFFF reads as -1.
            return BitConverter.ToInt32(BitConverter.GetBytes(ret.Value), 0);
        }
        /// <summary>
        /// Read a Single input dword
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Single ReadInputSingle(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            // The dword is taken as an IEEE 754 pattern, so 0x3F800000 reads as 1.0f.
            return BitConverter.ToSingle(BitConverter.GetBytes(ret.Value), 0);
        }
        /// <summary>
        /// Read an UInt64 input (2 dwords)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public UInt64 ReadInputUInt64(Int32 byteOffset)
        {
            // Two separate reads, low half at byteOffset and high half at byteOffset+4.
            KsReturn<UInt32> ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            var low = BitConverter.GetBytes(ret.Value);
            ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset+4);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            var high = BitConverter.GetBytes(ret.Value);
            // Low bytes first, so low 0x55667788 and high 0x11223344 give 0x1122334455667788.
            return BitConverter.ToUInt64(low.Concat(high).ToArray(), 0);
        }
        /// <summary>
        /// Read an Int64 input (2 dwords)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Int64 ReadInputInt64(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            var low = BitConverter.GetBytes(ret.Value);
            ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset+4);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            var high = BitConverter.GetBytes(ret.Value);
            // Same assembly as ReadInputUInt64, reinterpreted as signed.
            return BitConverter.ToInt64(low.Concat(high).ToArray(), 0);
        }
        /// <summary>
        /// Read a double input (2 dwords)
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public Double ReadInputDouble(Int32 byteOffset)
        {
            KsReturn<UInt32> ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            var low = BitConverter.GetBytes(ret.Value);
            ret = container.aPI.ReadAxisInputDWord(IndexAlias, byteOffset+4);
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("ReadAxisInputDWord", ret.ErrorId);
            var high = BitConverter.GetBytes(ret.Value);
            // Same assembly; low 0 and high 0x3FF00000 give 1.0.
            return BitConverter.ToDouble(low.Concat(high).ToArray(), 0);
        }
        #endregion
    }
}
