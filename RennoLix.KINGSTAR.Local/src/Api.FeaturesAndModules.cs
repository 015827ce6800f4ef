/*
 * Puts the device-option switches and the module-configuration calls of the partial Api class into
 * the shared parameter area and runs them. Every public method does the same thing: it creates its
 * own MemoryOffset, then passes LockExecute a function code, a writer lambda that fills parameters
 * through SetParam, a success lambda, and a lambda that maps the error. Each Enable method writes
 * one 0/1 integer. GetConfiguredModuleCount writes nothing and reads back one integer. Each
 * AddModuleConfiguration overload writes a fixed-order record whose third value is a constant that
 * differs per setting type.
 */
using System;
using System.Linq;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Action = System.Action;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : RennoLix.KINGSTAR.Base.Api.IApi, RennoLix.KINGSTAR.Base.Api.IApiInternal, IAction, IDisposable
    {
        /// <summary>
        /// Writes Active as a 4-byte integer, 1 or 0, as the only parameter. It returns errNoError
        /// on success and passes any failure code back unchanged. The other Enable methods below
        /// follow the same pattern and differ only in their function code.
        /// </summary>
        public KsError EnableActualTorque(bool Active)
        {
            // A new MemoryOffset is made on every call, so no write position carries over from an
            // earlier call.
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableActualTorque, () =>
                {
                    SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
                }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        public KsError EnableActualCurrent(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableActualCurrent, () =>
                {
                    SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
                }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        public KsError EnableSecondEncoder(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableSecondEncoder, () =>
                {
                    SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
                }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        public KsError EnableFollowingError(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableFollowingError, () =>
                {
                    SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
                }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        public KsError EnableTouchProbe(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableTouchProbe, () =>
                {
                    SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
                }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }

        public KsError EnableTorqueOffset(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableTorqueOffset, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }

        public KsError EnableSynchronizedControlMode(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableSynchronizedControlMode, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        public KsError EnableProfilePosition(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableProfilePosition, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        public KsError EnableMaxTorque(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableMaxTorque, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        public KsError EnableMaxCurrent(bool Active)
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctEnableMaxCurrent, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }

        /// <summary>
        /// The writer lambda is empty because this function takes no input. On success, the first 4
        /// bytes at the offset are read as an Int32 and become the value. On failure, only the
        /// error is returned.
        /// </summary>
        public KsReturn<int> GetConfiguredModuleCount()
        {
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctGetConfiguredModuleCount, () =>
            {
            }, () =>
            {
                return new KsReturn<int>(KsError.errNoError, BitConverter.ToInt32(GetParam(offset, 4), 0));
            }, ksErr =>
            {
                return new KsReturn<int>(ksErr);
            });
        }
        /// <summary>
        /// Configures a module from a CanOpenSetting. It rejects a null setting, and also either
        /// PDO array longer than 4 entries, with errNullParameter before anything is written. The
        /// limit of 4 matches the fixed space reserved between the sections at offsets 72 and 124.
        /// </summary>
        public KsError AddModuleConfiguration(CanOpenSetting Configuration)
        {
            if (Configuration == null
                || (Configuration.RxPdos != null && Configuration.RxPdos.Length > 4)
                || (Configuration.TxPdos != null && Configuration.TxPdos.Length > 4))
            {
                return KsError.errNullParameter;
            }
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctAddModuleConfiguration, () =>
            {
                // Header, written in order: slave id, CAN id, the constant 2 for this setting
                // type, then the RX PDO count.
                SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                SetParam(offset, BitConverter.GetBytes(Configuration.CanId));
                SetParam(offset, BitConverter.GetBytes(2));
                SetParam(offset, BitConverter.GetBytes(Configuration.RxPdos.Length));
                // Each RX PDO takes a 12-byte entry. Byte 0 is the first byte of Enable, bytes 1–3
                // are zero, bytes 4–7 are Length and bytes 8–9 are the low two bytes of Index,
                // both in BitConverter byte order. Byte 10 is Trigger, and byte 11 stays zero from
                // the array's initialisation.
                for (int i = 0; i < Configuration.RxPdos.Length; i++)
                {
                    byte[] data = new byte[12];
                    data[0] = BitConverter.GetBytes(Configuration.RxPdos[i].Enable)[0];
                    data[1] = 0;
                    data[2] = 0;
                    data[3] = 0;
                    data[4] = BitConverter.GetBytes(Configuration.RxPdos[i].Length)[0];
                    data[5] = BitConverter.GetBytes(Configuration.RxPdos[i].Length)[1];
                    data[6] = BitConverter.GetBytes(Configuration.RxPdos[i].Length)[2];
                    data[7] = BitConverter.GetBytes(Configuration.RxPdos[i].Length)[3];
                    data[8] = BitConverter.GetBytes(Configuration.RxPdos[i].Index)[0];
                    data[9] = BitConverter.GetBytes(Configuration.RxPdos[i].Index)[1];
                    data[10] = Configuration.RxPdos[i].Trigger;
                    SetParam(offset, data);
                }
                // Jumps to a fixed position for the TX section, however many RX entries were
                // written, so a short RX list leaves a gap rather than shifting the layout.
                offset.Offset = 72;
                // TX PDO section: a 4-byte count, then entries with the same 12-byte layout as the
                // RX entries.
                SetParam(offset, BitConverter.GetBytes(Configuration.TxPdos.Length));
                for (int i = 0; i < Configuration.TxPdos.Length; i++)
                {
                    byte[] data = new byte[12];
                    data[0] = BitConverter.GetBytes(Configuration.TxPdos[i].Enable)[0];
                    data[1] = 0;
                    data[2] = 0;
                    data[3] = 0;
                    data[4] = BitConverter.GetBytes(Configuration.TxPdos[i].Length)[0];
                    data[5] = BitConverter.GetBytes(Configuration.TxPdos[i].Length)[1];
                    data[6] = BitConverter.GetBytes(Configuration.TxPdos[i].Length)[2];
                    data[7] = BitConverter.GetBytes(Configuration.TxPdos[i].Length)[3];
                    data[8] = BitConverter.GetBytes(Configuration.TxPdos[i].Index)[0];
                    data[9] = BitConverter.GetBytes(Configuration.TxPdos[i].Index)[1];
                    data[10] = Configuration.TxPdos[i].Trigger;
                    SetParam(offset, data);
                }
                // 72 + 4-byte count + 4 × 12-byte entries = 124, so the SDO section starts exactly
                // where the largest allowed TX section ends.
                offset.Offset = 124;
                // SDO section: a 4-byte count followed by one 16-byte entry per command.
                SetParam(offset, BitConverter.GetBytes(Configuration.SdoCommands.Length));
                for (int i = 0; i < Configuration.SdoCommands.Length; i++)
                {
                    // Entry layout: bytes 0–1 are Index, byte 2 is SubIndex, byte 3 is zero, bytes
                    // 4–7 are the full data length, and bytes 8–15 hold data.
                    byte[] data = new byte[16];
                    data[0] = BitConverter.GetBytes(Configuration.SdoCommands[i].Index)[0];
                    data[1] = BitConverter.GetBytes(Configuration.SdoCommands[i].Index)[1];
                    data[2] = Configuration.SdoCommands[i].SubIndex;
                    data[4] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[0];
                    data[5] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[1];
                    data[6] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[2];
                    data[7] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[3];
                    // Copies at most 8 data bytes, while the length field keeps the real length.
                    // For example, 3 data bytes fill bytes 8–10, leave 11–15 zero, and store 3.
                    // With 12 data bytes, only the first 8 are copied but 12 is stored.
                    for (int j = 0; j < 8 && j < Configuration.SdoCommands[i].Data.Length; j++)
                    {
                        data[8 + j] = Configuration.SdoCommands[i].Data[j];
                    }
                    SetParam(offset, data);
                }
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        /// <summary>
        /// Configures a module from an EcatMdpSetting. A null setting returns errNullParameter
        /// without calling LockExecute.
        /// </summary>
        public KsError AddModuleConfiguration(EcatMdpSetting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctAddModuleConfiguration, () =>
            {
                // Record order: slave id, slot, the constant 0 for this setting type, input
                // length, output length, SDO count, then the SDO entries. There is no fixed-offset
                // jump here, so the entries directly follow the count.
                SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                SetParam(offset, BitConverter.GetBytes(Configuration.Slot));
                SetParam(offset, BitConverter.GetBytes(0));
                SetParam(offset, BitConverter.GetBytes(Configuration.InputLength));
                SetParam(offset, BitConverter.GetBytes(Configuration.OutputLength));
                SetParam(offset, BitConverter.GetBytes(Configuration.SdoCommands.Length));
                // Each SDO entry uses the same 16-byte layout as in the CANopen overload,
                // including the 8-byte data limit with the full length stored.
                for (int i = 0; i < Configuration.SdoCommands.Length; i++)
                {
                    byte[] data = new byte[16];
                    data[0] = BitConverter.GetBytes(Configuration.SdoCommands[i].Index)[0];
                    data[1] = BitConverter.GetBytes(Configuration.SdoCommands[i].Index)[1];
                    data[2] = Configuration.SdoCommands[i].SubIndex;
                    data[4] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[0];
                    data[5] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[1];
                    data[6] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[2];
                    data[7] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[3];
                    for (int j = 0; j < 8 && j < Configuration.SdoCommands[i].Data.Length; j++)
                    {
                        data[8 + j] = Configuration.SdoCommands[i].Data[j];
                    }
                    SetParam(offset, data);
                }
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        /// <summary>
        /// Configures an IO-Link module. The header is slave id, slot and the type constant 1,
        /// followed by one packed 12-byte block.
        /// </summary>
        public KsError AddModuleConfiguration(IoLinkSetting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctAddModuleConfiguration, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                SetParam(offset, BitConverter.GetBytes(Configuration.Slot));
                SetParam(offset, BitConverter.GetBytes(1));
                // Block layout: byte 0 Revision, byte 1 Spdu, bytes 2–3 the low two bytes of
                // Control, bytes 4–7 InputLength, bytes 8–11 OutputLength, in BitConverter byte
                // order.
                byte[] data = new byte[12];
                data[0] = Configuration.Revision;
                data[1] = Configuration.Spdu;
                data[2] = BitConverter.GetBytes(Configuration.Control)[0];
                data[3] = BitConverter.GetBytes(Configuration.Control)[1];
                data[4] = BitConverter.GetBytes(Configuration.InputLength)[0];
                data[5] = BitConverter.GetBytes(Configuration.InputLength)[1];
                data[6] = BitConverter.GetBytes(Configuration.InputLength)[2];
                data[7] = BitConverter.GetBytes(Configuration.InputLength)[3];
                data[8] = BitConverter.GetBytes(Configuration.OutputLength)[0];
                data[9] = BitConverter.GetBytes(Configuration.OutputLength)[1];
                data[10] = BitConverter.GetBytes(Configuration.OutputLength)[2];
                data[11] = BitConverter.GetBytes(Configuration.OutputLength)[3];
                SetParam(offset, data);
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        /// <summary>
        /// Configures a module from an El6695Setting. Pdo takes the second header slot, the type
        /// constant is 3, and ForceDownload is written as a 4-byte 1 or 0 after the two lengths.
        /// </summary>
        public KsError AddModuleConfiguration(El6695Setting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctAddModuleConfiguration, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                SetParam(offset, BitConverter.GetBytes(Configuration.Pdo));
                SetParam(offset, BitConverter.GetBytes(3));
                SetParam(offset, BitConverter.GetBytes(Configuration.InputLength));
                SetParam(offset, BitConverter.GetBytes(Configuration.OutputLength));
                SetParam(offset, BitConverter.GetBytes(Configuration.ForceDownload ? 1 : 0));
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        /// <summary>
        /// Configures a module by device name. The second header slot carries the name's character
        /// count, the type constant is 4, and the ASCII bytes of the name follow. No terminator is
        /// appended, so the reader relies on the stored length.
        /// </summary>
        public KsError AddModuleConfiguration(EsiSetting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctAddModuleConfiguration, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                SetParam(offset, BitConverter.GetBytes(Configuration.DeviceName.Length));
                SetParam(offset, BitConverter.GetBytes(4));
                SetParam(offset, Encoding.ASCII.GetBytes(Configuration.DeviceName));
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
        /// <summary>
        /// Configures a safety module. Type is cast to int for the second header slot, and the type
        /// constant is 5.
        /// </summary>
        public KsError AddModuleConfiguration(SafetySetting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }
            var offset = new RennoLix.KINGSTAR.Base.Api.MemoryOffset();
            return LockExecute(KsFunctions.fctAddModuleConfiguration, () =>
            {
                SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                SetParam(offset, BitConverter.GetBytes((int)Configuration.Type));
                SetParam(offset, BitConverter.GetBytes(5));
                // After the header come the controller index, SafetyDataFirst as a 4-byte 1 or 0,
                // then the safety input and output lengths and the standard input and output
                // lengths, in that order.
                SetParam(offset, BitConverter.GetBytes(Configuration.ControllerIndex));
                SetParam(offset, BitConverter.GetBytes(Configuration.SafetyDataFirst ? 1 : 0));
                SetParam(offset, BitConverter.GetBytes(Configuration.SafetyInputLength));
                SetParam(offset, BitConverter.GetBytes(Configuration.SafetyOutputLength));
                SetParam(offset, BitConverter.GetBytes(Configuration.StandardInputLength));
                SetParam(offset, BitConverter.GetBytes(Configuration.StandardOutputLength));
            }, () => { return KsError.errNoError; }, ksErr => { return ksErr; });
        }
    }
}
