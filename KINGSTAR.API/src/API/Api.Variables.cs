using System;
using System.Text;
using System.IO;
using System.Threading;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using System.Runtime.InteropServices;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API {
   /// <summary>
   /// This class implements the API that is used to communicate with the Axis.SubSystem.
   /// One instance should be created for every RTX-process that needs to talk to Axis.
   /// </summary>
   public partial class Api : IApi {
      #region Private section

      /// <summary>
      /// The maximum amount of user variables.
      /// </summary>
      private static int _maxUserVar = 64;
      #endregion

      #region Implementation of IApi



      #region GetVariables : Returns all UserVariables 



      #region GetVariables : 
        /// <summary>
        /// Sends a request with function id 65670 through the command memory and decodes up to
        /// _maxUserVar entries from the reply. The lock on CmdMemory serializes threads of this
        /// process, and CmdMutex serializes against other processes sharing the same zone.
        /// </summary>
        public KsReturn<UserVariable[]> GetVariables(UserVariable Parent = null) {

            /* check for Subsystem running */
            if (!SubsystemIsRunningInt(false).Value) {
                return new KsReturn<UserVariable[]>(KsError.errSubsystemNotRunning);
            }


            /*****************************************/
            lock (CmdMemory) {
                // A one-second wait for the mutex is treated as another caller still holding the
                // link, so errLinkBusy is returned rather than blocking.
                if (!CmdMutex.WaitOne(1000)) { /* Timeout => busy */
                    return new KsReturn<UserVariable[]>(KsError.errLinkBusy);
                }

                // Every exit path inside this try releases CmdMutex exactly once before returning,
                // so a new return added here must release it too.
                try {

                    /**************************************/
                    byte[] bytes = BitConverter.GetBytes(65670);
                    // The whole request zone is zeroed first so that bytes left over from an
                    // earlier, larger request cannot be read as parameters of this one.
                    byte[] clearBytes = new byte[APISMemSize];

                    /***** Clear and initialize requests memory zone ******/
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(clearBytes, 0, APISMemSize); //clear request mem 

                    // The layout is function id at bytes 0-3, error code at 4-7, and parameters
                    // from byte 8.
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(bytes, 0, bytes.Length); //function id->req mem


                    // The parameter at byte 8 tells the Subsystem how many entries the caller can
                    // accept, which is 64.
                    CmdMemory.Seek(8, SeekOrigin.Begin); //memoffset
                    bytes = BitConverter.GetBytes(_maxUserVar);
                    CmdMemory.Write(bytes, 0, bytes.Length); //input var, max user var

                    // Bytes 16-23 are zeroed explicitly even though the clear above already did
                    // so.
                    CmdMemory.Seek(16, SeekOrigin.Begin); //memoffset
                    bytes = BitConverter.GetBytes((UInt64)(0));
                    CmdMemory.Write(bytes, 0, bytes.Length); // dummy var, must not be used -> set to zero

                    // The offset is rewound before signalling so the stream position is at a known
                    // place when the reply is read.
                    CmdMemory.Seek(0, SeekOrigin.Begin); //reset memory offset
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set(); //signal start of new req

                    /***********************/
                    if (!CmdAckEvt.WaitOne(10000)) {//10s timeout error
                        // On a timeout the reply may still arrive later and land in the zone, but
                        // the mutex is released so other callers are not blocked for good.
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UserVariable[]>(KsError.errTimeout);
                    }


                    /* Read Error Code */
                    CmdMemory.Seek(4, SeekOrigin.Begin); /* ErrorCode at bytePos. 4-7 */

                    // The reply reuses the byte 4-7 slot for the error code; bytes still holds 8
                    // bytes from the UInt64 write, so a 4-byte read fits.
                    CmdMemory.Read(bytes, 0, 4); /* read error code */
                    KsError ksErr = (KsError)BitConverter.ToInt32(bytes, 0);

                    // On an error reply no variable data is decoded.
                    if (ksErr != KsError.errNoError) {
                        CmdMutex.ReleaseMutex();

                        return new KsReturn<UserVariable[]>(ksErr);
                    }


                    /******* Read of UserVar Count (byte pos 12-15) *******/
                    CmdMemory.Seek(12, SeekOrigin.Begin);

                    // The count is at bytes 12-15, apart from the max-count input written at byte
                    // 8.
                    CmdMemory.Read(bytes, 0, 4);
                    Int32 userVarCount = BitConverter.ToInt32(bytes, 0);


                    // The array is sized by the reply's count; if that exceeds 64, the entries
                    // past 64 are left null because the loop stops at _maxUserVar.
                    UserVariable[] uVar = new UserVariable[userVarCount];
                    /***** Reading of UserVar parameters (bytePos >=24)  *****/
                    bytes = new byte[128];
                    // Each entry is 38 four-byte words (152 bytes) starting at word 6 (byte 24).
                    // For example, entry 2 starts at (6+76)*4 = 328.
                    for (int i = 0; (i < _maxUserVar) && (i < userVarCount); i++) {
                        uVar[i] = new UserVariable();


                        /* Total offset (words):6 (header-size) + 38*i */
                        /* -> Id at offset:  Word:6+38*i   Byte:(6+38*i)*4 */

                        CmdMemory.Seek((6 + i * 38) * 4, SeekOrigin.Begin);
                        // The Id is an 8-byte value at words 0-1 of the entry.
                        CmdMemory.Read(bytes, 0, 8);
                        uVar[i].Id = BitConverter.ToUInt64(bytes, 0);

                        /* -> Name at offset:  Word:8+38*i   Byte:(8+38*i)*4 */
                        CmdMemory.Seek((8 + i * 38) * 4, SeekOrigin.Begin);
                        // The name field is 128 bytes holding 64 UTF-16 characters at words 2-33
                        // of the entry.
                        CmdMemory.Read(bytes, 0, 128); //read 1 Byte too much for proper termination
                        // Trailing NUL padding is trimmed, so a short name does not carry zero
                        // characters.
                        uVar[i].Name = System.Text.Encoding.Unicode.GetString(bytes).Trim('\0');   //Needs 2 * 64char bytes (unicode); adding '0' cuts useless char bytes at the of string


                        /* -> Type at offset:  Word:42+38*i   Byte:(42+38*i)*4 */

                        CmdMemory.Seek((42 + i * 38) * 4, SeekOrigin.Begin);
                        // The type is at word 36 of the entry, after the name field.
                        CmdMemory.Read(bytes, 0, 4);
                        uVar[i].Type = (KsLogDataType)BitConverter.ToInt32(bytes, 0);

                        /* -> Offset at offset:  Word:43+38*i   Byte:(43+38*i)*4 */
                        CmdMemory.Seek((43 + i * 38) * 4, SeekOrigin.Begin);
                        // The offset is at word 37, the last word of the 38-word entry.
                        // ReadVariable and WriteVariable use it as the position of the value in
                        // VarMemory.
                        CmdMemory.Read(bytes, 0, 4);
                        uVar[i].Offset = BitConverter.ToInt32(bytes, 0);


                    }

                    /* Clear request zone */
                    CmdMemory.Seek(0, SeekOrigin.Begin);


                    CmdMutex.ReleaseMutex();

                    // ksErr is errNoError on this path.
                    return new KsReturn<UserVariable[]>(ksErr, uVar);

                } catch {
                    // Any exception in the exchange, such as an out-of-range read, becomes
                    // errFailed, and the mutex is still released.
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<UserVariable[]>(KsError.errFailed);

                }
            }



        }
        #endregion GetVariables : 
        #endregion GetVariables : Returns all UserVariables 


        #region SetTrigger : configures trigger configuration
        #region SetTrigger

      /// <summary>
      /// Configures the specified trigger. Configuration of triggers should be done as often as necessary but
      /// only once per recording. Triggers which are not configured are ignored by the Subsystem. 
      /// Individual triggers can be silently overwritten.
      /// </summary>
      /// <param name="Index">
      /// Index of the trigger to configure. Range is 0-7. Other values will cause an error.
      /// </param>
      /// <param name="Source">
      /// See KsApi.McTriggerSource. 
      /// When a range defined by Value and Bitmask is events of the configured Type() will be counted in the
      /// trigger logic. When the configured count of consecutive events is reached, the Subsystem will
      /// start a recording.
      /// </param>
      /// <returns>
      /// Returns KsError.errFailed on allocation errors. Errors are only indicated after a recording is activated
      /// trough StartRecording or StartLastRecording
      /// </returns>
      public KsError SetTrigger(Int32 Index, McTriggerSource Source) {
         // A fresh MemoryOffset starts at byte 8, just past the function id and error code, and
         // each SetParam call advances it.
         MemoryOffset offset = new MemoryOffset();
         // The parameters are written in the fixed order the Subsystem expects; reordering or
         // resizing any field shifts every field after it.
         return LockExecute(
             KsFunctions.fctSetTrigger,
             () => {
                /* AdtInAdt */
                SetParam(offset, BitConverter.GetBytes(Index));

                /* McTriggerSourceAdt */
                // 1.1.1 McTriggerSourceType
                SetParam(offset, BitConverter.GetBytes((Int32)Source.SourceType));

                // 1.2.1 McTriggerType
                SetParam(offset, BitConverter.GetBytes((Int32)Source.Type));

                // 1.3.1 McTriggerValue
                SetParam(offset, BitConverter.GetBytes(Source.Value));

                // 1.4.1 SourceHandle
                SetParam(offset, BitConverter.GetBytes(Source.SourceHandle));

                // 1.5.1 SourceIndex
                SetParam(offset, BitConverter.GetBytes(Source.SourceIndex));

                // 1.6.1 SourceBitOffset
                SetParam(offset, BitConverter.GetBytes(Source.SourceBitOffset));

                // 1.7.1 DataType
                SetParam(offset, BitConverter.GetBytes((Int32)Source.DataType));

                // 1.8.1 Variable
                SetParam(offset, BitConverter.GetBytes((Int32)Source.Variable));
             },
             () => {
                // A successful set carries no payload, so only errNoError is passed through.
                return KsError.errNoError;
             },
             ksErr => {
                // A Subsystem error is returned unchanged.
                return ksErr;
             });
      }
      #endregion SetTrigger
      #endregion SetTrigger : configures trigger configuration

      #region GetTrigger : Returns configuration of a trigger

      #region GetTrigger
      /// <summary>
      /// Returns the configuration of the specified trigger.
      /// </summary>
      /// <param name="Index">
      /// Index of the trigger to configure. Range is 0-7. Other values will cause an error.
      /// </param>
      /// <returns>
      /// In case of an error, only the error code is returned. On success the contents of the specified 
      /// trigger provided.
      /// </returns>
      public KsReturn<McTriggerSource> GetTrigger(Int32 Index) {
         // Request and response both start decoding at byte 8 through the same offset object; it
         // is read sequentially in the same field order SetTrigger writes.
         MemoryOffset offset = new MemoryOffset();
         return LockExecute(
             KsFunctions.fctGetTrigger,
             () => {
                /* map parameters to request zone */

                /* AdtInAdt */
                SetParam(offset, BitConverter.GetBytes(Index));
             },
             () => {
                // The field widths must match SetTrigger: 4, 4, 8, 8, 4, 4, 4, 4 bytes, in that
                // order.
                McTriggerSource triggerSource = new McTriggerSource();
                /* decode response parameters */
                /* McTriggerAdt */
                // 1.1.1 McTriggerSourceType
                triggerSource.SourceType = (McTriggerSourceType)BitConverter.ToInt32(GetParam(offset, 4), 0);

                // 1.2.1 McTriggerType
                triggerSource.Type = (McTriggerType)BitConverter.ToInt32(GetParam(offset, 4), 0);

                // 1.3.1 McTriggerValue
                triggerSource.Value = BitConverter.ToDouble(GetParam(offset, 8), 0);

                // 1.4.1 SourceHandle
                triggerSource.SourceHandle = BitConverter.ToUInt64(GetParam(offset, 8), 0);

                // 1.5.1 SourceIndex
                triggerSource.SourceIndex = BitConverter.ToInt32(GetParam(offset, 4), 0);

                // 1.6.1 SourceBitOffset
                triggerSource.SourceBitOffset = BitConverter.ToInt32(GetParam(offset, 4), 0);

                // 1.7.1 DataType
                triggerSource.DataType = (KsLogDataType)BitConverter.ToInt32(GetParam(offset, 4), 0);

                // 1.8.1 Variable
                triggerSource.Variable = (McTriggerVariableType)BitConverter.ToInt32(GetParam(offset, 4), 0);

                /* Return success */
                return new KsReturn<McTriggerSource>(KsError.errNoError, triggerSource);
             },
             ksErr => {
                // On error only the code is returned, with no trigger data.
                return new KsReturn<McTriggerSource>(ksErr);
             });
      }
      #endregion GetTrigger
      #endregion GetTrigger : Returns configuration of a trigger 

      #region ReadVariable

      #region ReadVariable
      #region ReadRawVariable

      /// <param name="createError">
      /// is a function that takes a KsError and encapsulates it into the type the caller
      ///   expects as a result.
      /// </param>
      /// <param name="getValue">
      /// is a function that returns the converted value
      /// </param>
      private KsReturn<T> ReadVariable<T>(
          int offset,
          Func<KsError, KsReturn<T>> createError,
          Func<byte[], T> getValue) {
         // Shared reader for every typed ReadXxxVariable. It checks that the variable slot has a
         // non-empty name and then hands the 8 bytes at offset to getValue.
         int memOffs;
         byte[] bytes;
         char[] cs;


         /* check for Subsystem running */
         if (!SubsystemIsRunningInt(false).Value) {
            // createError lets each typed caller wrap the error in its own KsReturn<T>.
            return createError(KsError.errSubsystemNotRunning);
         }

         if (VarMemory == null) {
            return createError(KsError.errWrongEnvironment);
         }

         lock (VarMemory) {
            if (VarMemory == null) {
               return createError(KsError.errWrongEnvironment);
            }


            bytes = new byte[2];
            // The name sits 152 bytes before the value, 38 words back, as one entry in the
            // variable table. A first UTF-16 character of zero marks an unused slot.
            memOffs = offset - 152;
            VarMemory.Seek(memOffs, SeekOrigin.Begin);
            VarMemory.Read(bytes, 0, 2);
            cs = Encoding.Unicode.GetChars(bytes);
            if (cs[0] == 0) {
               // An unused slot returns errWrongParameter.
               return new KsReturn<T>(KsError.errWrongParameter);
            }

            bytes = new byte[8];
            VarMemory.Seek(offset, SeekOrigin.Begin);
            // Eight bytes are always read whatever the type, so narrower types take only their low
            // bytes, little-endian.
            VarMemory.Read(bytes, 0, 8);

            /*****************/
            return new KsReturn<T>(KsError.errNoError, getValue(bytes));
         }

      }

      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>

      public KsReturn<Byte[]> ReadRawVariable(UserVariable Variable) {
         // Returns all 8 raw bytes at the variable's offset unchanged.
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<byte[]>(e),
            e => e);
      }
      #endregion RawRead

      #region ReadBool
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<bool> ReadBoolVariable(UserVariable Variable) {
         // Any non-zero first byte reads as true.
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<bool>(e),
            e => e[0] != 0);
      }
      #endregion ReadBool

      #region ReadByte
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<Byte> ReadByteVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<byte>(e),
            e => e[0]);
      }
      #endregion ReadByte

      #region ReadSint
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<SByte> ReadSIntVariable(UserVariable Variable) {
         // ToChar reads two bytes and the cast to sbyte keeps only the low byte.
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<sbyte>(e),
            e => (sbyte)BitConverter.ToChar(e, 0));
      }
      #endregion ReadSint

      #region ReadWord
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<UInt16> ReadWordVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<ushort>(e),
            e => BitConverter.ToUInt16(e, 0));
      }
      #endregion ReadWord

      #region ReadInt
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<Int16> ReadIntVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<short>(e),
            e => BitConverter.ToInt16(e, 0));
      }
      #endregion ReadInt

      #region ReadDWord
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<UInt32> ReadDWordVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<uint>(e),
            e => BitConverter.ToUInt32(e, 0));
      }
      #endregion ReadDWord

      #region ReadDInt
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<Int32> ReadDIntVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<int>(e),
            e => BitConverter.ToInt32(e, 0));
      }
      #endregion ReadDInt

      #region ReadFloat
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<float> ReadFloatVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<float>(e),
            e => BitConverter.ToSingle(e, 0));
      }
      #endregion ReadFloat

      #region ReadLWord
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<UInt64> ReadLWordVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<ulong>(e),
            e => BitConverter.ToUInt64(e, 0));
      }

      #endregion ReadLWord

      #region ReadLInt
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<Int64> ReadLIntVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<long>(e),
            e => BitConverter.ToInt64(e, 0));
      }

      #endregion ReadLInt

      #region ReadDouble
      /// <summary>
      /// Reads the value of the selected UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <returns></returns>
      public KsReturn<Double> ReadDoubleVariable(UserVariable Variable) {
         return ReadVariable(
            Variable.Offset,
            e => new KsReturn<double>(e),
            e => BitConverter.ToDouble(e, 0));
      }
      #endregion ReadDouble
      #endregion ReadVariable

      #endregion ReadVariable

      #region WriteVariable

      #region WriteVariable
      /// <summary>
      /// This performs the same empty-name check as ReadVariable, then writes value.Length bytes at
      /// offset. The byte count comes from the caller's array, not from the variable's type.
      /// </summary>
      private KsError WriteVariable(int offset, byte[] value) {
         int memOffs;
         byte[] bytes;
         char[] cs;

         /* check for Subsystem running */
         if (!SubsystemIsRunningInt(false).Value) {
            return KsError.errSubsystemNotRunning;
         }

         if (VarMemory == null) {
            return KsError.errWrongEnvironment;
         }

         lock (VarMemory) {
            if (VarMemory == null) {
               return KsError.errWrongEnvironment;
            }
            bytes = new byte[2];
            // The slot name is 152 bytes before the value; an empty name rejects the write.
            memOffs = offset - 152;
            VarMemory.Seek(memOffs, SeekOrigin.Begin);
            VarMemory.Read(bytes, 0, 2);
            cs = Encoding.Unicode.GetChars(bytes);
            if (cs[0] == 0) {
               return KsError.errWrongParameter;
            }

            VarMemory.Seek(offset, SeekOrigin.Begin);
            // No type or length check is done, so an array longer than the variable's storage
            // overwrites the bytes that follow it.
            VarMemory.Write(value, 0, value.Length);
         }

         return KsError.errNoError;

      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>

      public KsError WriteVariable(UserVariable Variable, Byte[] Value) {
         // The raw byte array is written at its own length.
         return WriteVariable(Variable.Offset, Value);
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, bool Value) {
         // A bool is written as a 4-byte Int32, 1 or 0.
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value ? 1 : 0));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, Byte Value) {
         // A byte is widened to 2 bytes, so the following byte in memory is also written.
         return WriteVariable(Variable.Offset, BitConverter.GetBytes((Int16)Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, SByte Value) {
         // An sbyte is sign-extended to 2 bytes; -1 is written as FF FF.
         return WriteVariable(Variable.Offset, BitConverter.GetBytes((Int16)Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, UInt16 Value) {
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, Int16 Value) {
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, UInt32 Value) {
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, Int32 Value) {
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, float Value) {
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, UInt64 Value) {
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, Int64 Value) {
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value));
      }

      /// <summary>
      /// Writes the given value to the given UserVariable.
      /// </summary>
      /// <param name="Variable"></param>
      /// <param name="Value"></param>
      /// <returns></returns>
      public KsError WriteVariable(UserVariable Variable, double Value) {
         return WriteVariable(Variable.Offset, BitConverter.GetBytes(Value));
      }

      #endregion WriteVariable
      #endregion WriteVariable


      #endregion Implementation of IApi
   }
}
