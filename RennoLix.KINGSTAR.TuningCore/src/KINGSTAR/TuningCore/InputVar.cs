/*
 * Reads the live value of one input variable from the IO model and stores it as display text in
 * CurrentValue, along with a flag saying whether the read failed. The base class supplies Offset,
 * Type, Format, ConversionInfo, IsOutOfActualLength and ConvertedValueDecimalString. This class
 * adds the input-side name prefix and the two input lengths. UpdateCurrentValue first checks the
 * length, then picks a typed reader by data type. Integer types can be shown raw as decimal or
 * hex, or passed through the configured conversion.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using IoDataType = ESIBase.IoDataType;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using log4net;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 입력 변수
    /// </summary>
    public class InputVar : InputOutputVarBase, IInputVar
    {
        /// <summary>
        /// One logger is shared by all instances. Only the catch block in UpdateCurrentValue uses
        /// it.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The class keeps no state of its own; every dependency is handed straight to the base
        /// class.
        /// </summary>
        public InputVar(IIoModel io, IModuleIoConfig ioConfig, IVariableNameValidator variableNameValidator, IKMessageBoxService messageBoxService) : base(io, ioConfig, variableNameValidator, messageBoxService)
        {
        }

        /// <summary>
        /// Input variables use this prefix, while output variables would supply their own through
        /// the same override.
        /// </summary>
        protected override string DefaultNamePrefix => "input";

        /// <summary>
        /// This is the configured input length from the module config. ActualLength is the length
        /// reported by the live IO model, so the two can differ when the configuration does not
        /// match the connected device.
        /// </summary>
        protected override uint ExpectedLength => _ioConfig.InputLength.ConfigValue;

        protected override uint ActualLength => _io.InputLength;

        /// <summary>
        /// Each branch reads with the IO model's typed input reader at Offset, then formats the
        /// value. A normal finish clears IsCurrentValueReadFailed, and any exception is logged and
        /// turned into the read-failed text.
        /// </summary>
        public override void UpdateCurrentValue()
        {
            try
            {
                // When the base class reports the variable as outside the actual input length, no
                // read is attempted. The localized read-failed text is shown and the flag stays
                // true.
                if (IsOutOfActualLength)
                {
                    CurrentValue = KsLanguage.LAN.READ_FAILED;
                    IsCurrentValueReadFailed = true;
                    return;
                }

                switch (Type)
                {
                    // A boolean is shown as "1" or "0" through Convert.ToInt16. Format and
                    // ConversionInfo are ignored for this type.
                    case IoDataType.Boolean:
                        {
                            bool value = _io.ReadInputBool(Offset);

                            CurrentValue = Convert.ToInt16(value).ToString();

                            break;
                        }

                    // Floating-point values always go through ConvertedValueDecimalString, so a
                    // hex Format has no effect on them.
                    case IoDataType.Single:
                        {
                            float value = _io.ReadInputSingle(Offset);

                            CurrentValue = ConvertedValueDecimalString(value);

                            break;
                        }

                    case IoDataType.Double:
                        {
                            double value = _io.ReadInputDouble(Offset);

                            CurrentValue = ConvertedValueDecimalString(value);

                            break;
                        }

                    // The signed and unsigned integer cases all follow the same pattern. With no
                    // conversion, the raw value is shown in decimal or as uppercase hex; with a
                    // conversion, it is shown as a decimal string. For signed types, "X" prints
                    // the two's-complement bits, so an SByte of -1 shows as "FF" and an Int16 of
                    // -1 shows as "FFFF".
                    case IoDataType.Int8:
                        {
                            SByte value = _io.ReadInputSByte(Offset);

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : value.ToString("X");
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    case IoDataType.Int16:
                        {
                            Int16 value = _io.ReadInputInt16(Offset);

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : value.ToString("X");
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    // No native 24-bit reader is used here. Three raw bytes are read and widened
                    // to Int64 by BytesToInteger.ToLong. Hex output goes through HexDecConverter
                    // with a width argument of 3, which matches the three bytes read.
                    case IoDataType.Int24:
                        {
                            Int64 value = BytesToInteger.ToLong(_io.ReadInput3Bytes(Offset));

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : HexDecConverter.DecimalToHex(value.ToString(), 3);
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    case IoDataType.Int32:
                        {
                            Int32 value = _io.ReadInputInt32(Offset);

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : value.ToString("X");
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    case IoDataType.Int64:
                        {
                            Int64 value = _io.ReadInputInt64(Offset);

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : value.ToString("X");
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    case IoDataType.UInt8:
                        {
                            Byte value = _io.ReadInputByte(Offset);

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : value.ToString("X");
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    case IoDataType.UInt16:
                        {
                            UInt16 value = _io.ReadInputUInt16(Offset);

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : value.ToString("X");
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    // The unsigned 24-bit case reads the same three bytes, but widens them with
                    // ToULong, so the value is never negative.
                    case IoDataType.UInt24:
                        {
                            UInt64 value = BytesToInteger.ToULong(_io.ReadInput3Bytes(Offset));

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : HexDecConverter.DecimalToHex(value.ToString(), 3);
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    // This branch has the same shape as the other integer branches, but uses the
                    // 32-bit unsigned reader.
                    case IoDataType.UInt32:
                        {
                            UInt32 value = _io.ReadInputUInt32(Offset);

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : value.ToString("X");
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    // UInt64 values larger than Int64.MaxValue are still printed correctly here,
                    // because ToString and "X" work on the unsigned type itself.
                    case IoDataType.UInt64:
                        {
                            UInt64 value = _io.ReadInputUInt64(Offset);

                            if (ConversionInfo.Type == ValueConversionType.None)
                            {
                                CurrentValue = (Format == NumberFormat.Decimal) ? value.ToString() : value.ToString("X");
                            }
                            else
                            {
                                CurrentValue = ConvertedValueDecimalString(value);
                            }

                            break;
                        }

                    // An unlisted data type leaves CurrentValue as it was. It still falls through
                    // to the line below, so it counts as a successful read.
                    default:
                        break;
                }

                // This is reached after every case, including default, and clears any earlier
                // failure.
                IsCurrentValueReadFailed = false;
            }
            catch (Exception err)
            {
                // The full exception text, including the stack trace, goes to the log, while the
                // user sees only the localized read-failed string.
                _logger.Error(err.ToString());
                CurrentValue = KsLanguage.LAN.READ_FAILED;
                IsCurrentValueReadFailed = true;
            }
        }
    }
}
