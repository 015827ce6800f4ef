/*
 * Exposes process-image IO access and EtherCAT axis queries by forwarding each call to a remote
 * OPC UA method of the same name and turning the method's output arguments back into typed
 * results. Every member hands LockExecute the method name string, GetNodeId, a lambda that builds
 * the input argument array, a lambda that unpacks the output array, and a lambda that builds the
 * return type from a bare KsError. Output slot 0 always holds the error code as a boxed int. Reads
 * add their value in slot 1, and GetAxisByIndex fills a whole AxisDetails from slots 1 to 33.
 */
using System;
//Register OPC UA Client
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;
using System.Security.Cryptography.X509Certificates;

using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api
        : IApi
        , IApiInternal
    {
        #region IApi members
        #region IO

        /// <summary>
        /// Writes a 16-bit value into an output area. Only the status code comes back, so the
        /// result is the KsError cast from output slot 0.
        /// </summary>
        public KsError WriteOutputWord(int Index, int ByteOffset, UInt16 Value)
        {
            // The input lambda sets the order and types of the remote method's arguments. Value
            // stays a boxed UInt16 and is not widened to int, so the array must match what the
            // remote method declares. The last lambda passes an error through unchanged because
            // KsError is already the return type.
            var ret = LockExecute<KsError>(
                "WriteOutputWord",
                GetNodeId,
                () => new object[] { Index, ByteOffset, Value },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr
            );
            return ret;
        }

        /// <summary>
        /// Same shape as WriteOutputWord, but Value is boxed as UInt32. Changing the parameter type
        /// also changes the argument type sent to the remote method.
        /// </summary>
        public KsError WriteOutputDWord(int Index, int ByteOffset, UInt32 Value)
        {
            var ret = LockExecute<KsError>(
               "WriteOutputDWord",
               GetNodeId,
               () => new object[] { Index, ByteOffset, Value },
               outputArguments => (KsError)(int)outputArguments[0],
               ksErr => ksErr
           );
            return ret;
        }

        /// <summary>
        /// Reads one output bit, addressed by bit offset rather than byte offset. Slot 0 gives the
        /// error code and slot 1 the value. Unboxing with (bool) throws InvalidCastException unless
        /// slot 1 holds a boxed bool exactly.
        /// </summary>
        public KsReturn<bool> ReadOutputBit(int Index, int BitOffset)
        {
            var ret = LockExecute<KsReturn<bool>>(
               "ReadOutputBit",
               GetNodeId,
               () => new object[] { Index, BitOffset },
               outputArguments => new KsReturn<bool>((KsError)(int)outputArguments[0], (bool)outputArguments[1]),
               ksErr => new KsReturn<bool>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Reads one output byte. The (byte) unbox in the output lambda fails if the server returns
        /// slot 1 as any other numeric type, such as a boxed int.
        /// </summary>
        public KsReturn<byte> ReadOutputByte(int Index, int ByteOffset)
        {
            var ret = LockExecute<KsReturn<byte>>(
               "ReadOutputByte",
               GetNodeId,
               () => new object[] { Index, ByteOffset },
               outputArguments => new KsReturn<byte>((KsError)(int)outputArguments[0], (byte)outputArguments[1]),
               ksErr => new KsReturn<byte>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// For example, ReadOutputWord(2, 4) sends {2, 4}, and outputs [0, (UInt16)0x1234] become a
        /// KsReturn with error 0 and value 0x1234.
        /// </summary>
        public KsReturn<UInt16> ReadOutputWord(int Index, int ByteOffset)
        {
            var ret = LockExecute<KsReturn<UInt16>>(
               "ReadOutputWord",
               GetNodeId,
               () => new object[] { Index, ByteOffset },
               outputArguments => new KsReturn<UInt16>((KsError)(int)outputArguments[0], (UInt16)outputArguments[1]),
               ksErr => new KsReturn<UInt16>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// 32-bit variant of ReadOutputWord. Slot 1 must be a boxed UInt32.
        /// </summary>
        public KsReturn<UInt32> ReadOutputDWord(int Index, int ByteOffset)
        {
            var ret = LockExecute<KsReturn<UInt32>>(
               "ReadOutputDWord",
               GetNodeId,
               () => new object[] { Index, ByteOffset },
               outputArguments => new KsReturn<UInt32>((KsError)(int)outputArguments[0], (UInt32)outputArguments[1]),
               ksErr => new KsReturn<UInt32>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Forces an input bit to Value, addressed by Index and BitOffset. As with the writes, only
        /// the status in slot 0 is returned.
        /// </summary>
        public KsError ForceInputBit(int Index, int BitOffset, bool Value)
        {
            var ret = LockExecute<KsError>(
                "ForceInputBit",
                GetNodeId,
                () => new object[] { Index, BitOffset, Value },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr
            );
            return ret;
        }
        /// <summary>
        /// Byte-wide input force. Value is sent as a boxed byte.
        /// </summary>
        public KsError ForceInputByte(int Index, int ByteOffset, byte Value)
        {
            var ret = LockExecute<KsError>(
                "ForceInputByte",
                GetNodeId,
                () => new object[] { Index, ByteOffset, Value },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr
            );
            return ret;
        }

        /// <summary>
        /// Word-wide input force. ushort is the same type as UInt16, so the argument is sent
        /// exactly as in WriteOutputWord.
        /// </summary>
        public KsError ForceInputWord(int Index, int ByteOffset, ushort Value)
        {
            var ret = LockExecute<KsError>(
               "ForceInputWord",
               GetNodeId,
               () => new object[] { Index, ByteOffset, Value },
               outputArguments => (KsError)(int)outputArguments[0],
               ksErr => ksErr
           );
            return ret;
        }

        /// <summary>
        /// DWord-wide input force. uint here is UInt32.
        /// </summary>
        public KsError ForceInputDWord(int Index, int ByteOffset, uint Value)
        {
            var ret = LockExecute<KsError>(
               "ForceInputDWord",
               GetNodeId,
               () => new object[] { Index, ByteOffset, Value },
               outputArguments => (KsError)(int)outputArguments[0],
               ksErr => ksErr
           );
            return ret;
        }

        /// <summary>
        /// Input counterpart of ReadOutputBit, with the same two-slot output layout and the same
        /// exact-bool unboxing rule.
        /// </summary>
        public KsReturn<bool> ReadInputBit(int Index, int BitOffset)
        {
            var ret = LockExecute<KsReturn<bool>>(
               "ReadInputBit",
               GetNodeId,
               () => new object[] { Index, BitOffset },
               outputArguments => new KsReturn<bool>((KsError)(int)outputArguments[0], (bool)outputArguments[1]),
               ksErr => new KsReturn<bool>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Reads an input byte. Slot 1 must be a boxed byte.
        /// </summary>
        public KsReturn<byte> ReadInputByte(int Index, int ByteOffset)
        {
            var ret = LockExecute<KsReturn<byte>>(
               "ReadInputByte",
               GetNodeId,
               () => new object[] { Index, ByteOffset },
               outputArguments => new KsReturn<byte>((KsError)(int)outputArguments[0], (byte)outputArguments[1]),
               ksErr => new KsReturn<byte>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// The declared return type KsReturn&lt;ushort&gt; and the KsReturn&lt;UInt16&gt; built
        /// inside are the same type, because ushort is an alias of UInt16.
        /// </summary>
        public KsReturn<ushort> ReadInputWord(int Index, int ByteOffset)
        {
            var ret = LockExecute<KsReturn<UInt16>>(
               "ReadInputWord",
               GetNodeId,
               () => new object[] { Index, ByteOffset },
               outputArguments => new KsReturn<UInt16>((KsError)(int)outputArguments[0], (UInt16)outputArguments[1]),
               ksErr => new KsReturn<UInt16>(ksErr)
           );
            return ret;
        }
        /// <summary>
        /// Reads a 32-bit input value. On failure, the last lambda returns a KsReturn that carries
        /// only the error.
        /// </summary>
        public KsReturn<UInt32> ReadInputDWord(int Index, int ByteOffset)
        {
            var ret = LockExecute<KsReturn<UInt32>>(
               "ReadInputDWord",
               GetNodeId,
               () => new object[] { Index, ByteOffset },
               outputArguments => new KsReturn<UInt32>((KsError)(int)outputArguments[0], (UInt32)outputArguments[1]),
               ksErr => new KsReturn<UInt32>(ksErr)
           );
            return ret;
        }

        #endregion IO

        #region EtherCAT axis

        /// <summary>
        /// Gets an axis description in one call. The remote method returns 34 output slots: the
        /// status in slot 0, slave identity and state in slots 1 to 16, resolution in slot 17,
        /// input flags in 18 to 25 and output flags in 26 to 33.
        /// </summary>
        public KsReturn<AxisDetails> GetAxisByIndex(int Index)
        {
            var ret = LockExecute<KsReturn<AxisDetails>>(
               "GetAxisByIndex",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => 
               {
                   // On a nonzero status this returns early, before any cast touches slots 1 to
                   // 33. Those slots may be absent or hold other types when the call failed.
                   if ((int)outputArguments[0] != 0)
                   {
                       return new KsReturn<AxisDetails>((KsError)(int)outputArguments[0]);
                   }

                   // Status is filled with a new SlaveStatus before its fields are set, so the
                   // assignments below never write through a null reference.
                   AxisDetails details = new AxisDetails();
                   details.Status = new SlaveStatus();
                   details.Status.Name = (string)outputArguments[1];
                   details.Status.VendorId = (uint)outputArguments[2];
                   details.Status.ProductCode = (uint)outputArguments[3];
                   details.Status.RevisionNumber = (uint)outputArguments[4];
                   details.Status.SerialNumber = (uint)outputArguments[5];
                   details.Status.SlaveId = (int)outputArguments[6];
                   details.Status.SlotId = (int)outputArguments[7];
                   details.Status.PhysAddress = (ushort)outputArguments[8];
                   details.Status.AliasAddress = (ushort)outputArguments[9];
                   details.Status.ExplicitId = (ushort)outputArguments[10];
                   // State and RequestedState arrive as boxed ints. They are unboxed to int first
                   // and then converted to EthercatState.
                   details.Status.State = (EthercatState)(int)outputArguments[11];
                   details.Status.RequestedState = (EthercatState)(int)outputArguments[12];
                   details.Status.InputLength = (uint)outputArguments[13];
                   details.Status.OutputLength = (uint)outputArguments[14];
                   details.Status.CycleTime = (uint)outputArguments[15];
                   details.Status.VariableIndexOffset = (ushort)outputArguments[16];

                   // Slot 17 holds the axis resolution as a boxed int.
                   details.Resolution = (int)outputArguments[17];

                   // Inputs
                   details.StatusWord = (bool)outputArguments[18];
                   details.ActualPosition = (bool)outputArguments[19];
                   details.SecondEncoder = (bool)outputArguments[20];
                   details.ActualVelocity = (bool)outputArguments[21];
                   details.ActualTorque = (bool)outputArguments[22];
                   details.TouchProbeStatus = (bool)outputArguments[23];
                   details.MopDisplay = (bool)outputArguments[24];
                   details.AxisInputs = (bool)outputArguments[25];

                   // Outputs
                   details.ControlWord = (bool)outputArguments[26];
                   details.TargetPosition = (bool)outputArguments[27];
                   details.TargetVelocity = (bool)outputArguments[28];
                   details.TargetTorque = (bool)outputArguments[29];
                   details.TorqueOffset = (bool)outputArguments[30];
                   details.TouchProbeControl = (bool)outputArguments[31];
                   details.Mop = (bool)outputArguments[32];
                   details.AxisOutputs = (bool)outputArguments[33];

                   // Slot 0 is zero at this point because of the early return, so the success
                   // status passed here is that same zero code.
                   return new KsReturn<AxisDetails>((KsError)(int)outputArguments[0], details);
               },
               ksErr => new KsReturn<AxisDetails>(ksErr)
           );
            return ret;
        }

        #region Singular parameters

        // Getters
        public KsReturn<int> ReadAxisAlias(int Index)
        {
            // Reads the axis alias as an int from slot 1, with the status in slot 0.
            var ret = LockExecute<KsReturn<int>>(
               "ReadAxisAlias",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<int>((KsError)(int)outputArguments[0], (int)outputArguments[1]),
               ksErr => new KsReturn<int>(ksErr)
           );
            return ret;
        }

        // Setters
        public KsError WriteAxisAlias(int Index, int Alias)
        {
            // Sends Index and Alias as two boxed ints and returns only the remote status.
            var ret = LockExecute<KsError>(
                "WriteAxisAlias",
                GetNodeId,
                () => new object[] { Index, Alias },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr
            );
            return ret;
        }
        
        #endregion // Singular parameters



        #region Axis Inputs

        // Axis related
        public KsReturn<ushort> ReadAxisStatusWord(int Index)
        {
            // Slot 1 must be a boxed ushort. A boxed int would throw on unboxing rather than
            // convert.
            var ret = LockExecute<KsReturn<ushort>>(
               "ReadAxisStatusWord",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<ushort>((KsError)(int)outputArguments[0], (ushort)outputArguments[1]),
               ksErr => new KsReturn<ushort>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Actual position comes back as a signed 32-bit value in slot 1.
        /// </summary>
        public KsReturn<int> ReadAxisActualPosition(int Index)
        {
            var ret = LockExecute<KsReturn<int>>(
               "ReadAxisActualPosition",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<int>((KsError)(int)outputArguments[0], (int)outputArguments[1]),
               ksErr => new KsReturn<int>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Actual velocity comes back as a signed 32-bit value in slot 1.
        /// </summary>
        public KsReturn<int> ReadAxisActualVelocity(int Index)
        {
            var ret = LockExecute<KsReturn<int>>(
               "ReadAxisActualVelocity",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<int>((KsError)(int)outputArguments[0], (int)outputArguments[1]),
               ksErr => new KsReturn<int>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Torque is unboxed as short, so slot 1 must be a boxed Int16.
        /// </summary>
        public KsReturn<short> ReadAxisActualTorque(int Index)
        {
            var ret = LockExecute<KsReturn<short>>(
               "ReadAxisActualTorque",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<short>((KsError)(int)outputArguments[0], (short)outputArguments[1]),
               ksErr => new KsReturn<short>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Current is unboxed as short, with the same exact-type requirement as
        /// ReadAxisActualTorque.
        /// </summary>
        public KsReturn<short> ReadAxisActualCurrent(int Index)
        {
            var ret = LockExecute<KsReturn<short>>(
               "ReadAxisActualCurrent",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<short>((KsError)(int)outputArguments[0], (short)outputArguments[1]),
               ksErr => new KsReturn<short>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Second encoder value, read as a signed 32-bit int from slot 1.
        /// </summary>
        public KsReturn<int> ReadAxisSecondEncoder(int Index)
        {
            var ret = LockExecute<KsReturn<int>>(
               "ReadAxisSecondEncoder",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<int>((KsError)(int)outputArguments[0], (int)outputArguments[1]),
               ksErr => new KsReturn<int>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Following error, read as a signed 32-bit int from slot 1.
        /// </summary>
        public KsReturn<int> ReadAxisFollowingError(int Index)
        {
            var ret = LockExecute<KsReturn<int>>(
               "ReadAxisFollowingError",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<int>((KsError)(int)outputArguments[0], (int)outputArguments[1]),
               ksErr => new KsReturn<int>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// Touch probe status, unboxed as UInt16.
        /// </summary>
        public KsReturn<UInt16> ReadAxisTouchProbeStatus(int Index)
        {
            var ret = LockExecute<KsReturn<UInt16>>(
               "ReadAxisTouchProbeStatus",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<UInt16>((KsError)(int)outputArguments[0], (UInt16)outputArguments[1]),
               ksErr => new KsReturn<UInt16>(ksErr)
           );
            return ret;
        }

        /// <summary>
        /// MOP display value, unboxed as byte. A failed call yields a KsReturn that carries only
        /// the error.
        /// </summary>
        public KsReturn<byte> ReadAxisMopDisplay(int Index)
        {
            var ret = LockExecute<KsReturn<byte>>(
               "ReadAxisMopDisplay",
               GetNodeId,
               () => new object[] { Index },
               outputArguments => new KsReturn<byte>((KsError)(int)outputArguments[0], (byte)outputArguments[1]),
               ksErr => new KsReturn<byte>(ksErr)
           );
            return ret;
        }
        #endregion Axis Inputs


        #endregion EtherCAT axis

        #endregion IApi members
    }
}
