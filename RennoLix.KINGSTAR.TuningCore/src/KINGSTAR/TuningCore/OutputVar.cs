/*
 * Holds one output variable of a module's process image. The user types a value into WriteInput,
 * and Write checks it, converts it to the variable's data type and stores it at Offset through the
 * IIoModel. UpdateCurrentValue reads the same location back into CurrentValue for display. Both
 * directions follow Format, which selects decimal or hexadecimal text, and ConversionInfo, which
 * sits between the typed entry and the raw stored value. Write runs its steps in a fixed order:
 * the output length check, then the value check, then parsing and the typed write; if either check
 * fails, it shows a message and returns before anything is written. Errors are logged and shown
 * through MessageBoxService instead of being thrown to the caller.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using log4net;
using System;
using System.Reflection;
using TypeLengthAttribute = global::ESIBase.TypeLengthAttribute;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class OutputVar : InputOutputVarBase, IOutputVar
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Raw text typed by the user. It is decimal or hexadecimal according to Format; for
        /// Boolean it is "1", "0" or any text bool.Parse accepts.
        /// </summary>
        private string _writeInput;

        public OutputVar(IIoModel io, IModuleIoConfig ioConfig,
            IVariableNameValidator variableNameValidator,
            IKMessageBoxService messageBoxService)
            : base(io, ioConfig, variableNameValidator, messageBoxService)
        {
        }

        protected override string DefaultNamePrefix
        {
            get { return "output"; }
        }

        /// <summary>
        /// Output length taken from the module's I/O configuration, while ActualLength reports the
        /// length the IIoModel currently has; the two values are read from different sources.
        /// </summary>
        protected override uint ExpectedLength
        {
            get { return _ioConfig.OutputLength.ConfigValue; }
        }

        protected override uint ActualLength
        {
            get { return _io.OutputLength; }
        }

        public string WriteInput
        {
            get { return _writeInput; }
            set
            {
                // The ordinal comparison skips notifications when the text is unchanged; two nulls
                // count as equal.
                if (string.Equals(_writeInput, value, StringComparison.Ordinal))
                    return;
                _writeInput = value;
                // WriteInputInDecimal is derived from WriteInput, so both are announced whenever
                // the text changes.
                RaisePropertyChanged("WriteInputInDecimal");
                RaisePropertyChanged("WriteInput");
            }
        }

        /// <summary>
        /// Turns the entry into decimal text. In hexadecimal format, HexDecConverter receives the
        /// type's byte length and signedness, so the digits are read at the variable's width; any
        /// other format passes the text through unchanged.
        /// </summary>
        private string WriteInputInDecimal
        {
            get
            {
                return Format != NumberFormat.Hexadecimal ? WriteInput : HexDecConverter.HexToDecimal(WriteInput, Type.GetByteLength().Value, Type.IsSignedInteger());
            }
        }

        /// <summary>
        /// Every branch first turns WriteInput into a string that the matching Parse call accepts.
        /// For integers with a conversion, the raw double is rounded and formatted with "F0", so no
        /// exponent or fraction reaches the integer Parse. Float types are written from the raw
        /// double's default ToString. Math.Round uses round-half-to-even here, so a raw value of
        /// 2.5 is written as 2.
        /// </summary>
        public void Write()
        {
            try
            {
                // Both checks show their own message when they fail, so returning here needs no
                // further report.
                if (!CheckOutputLength())
                    return;

                if (!CheckWriteValue())
                    return;

                string value;

                // Boolean entries are turned into "true" or "false" for bool.Parse; any other text
                // is passed on as is, since CheckWriteValue already accepted it through
                // bool.Parse.
                if (Type== global::ESIBase.IoDataType.Boolean)
                {
                    if (WriteInput == "1")
                        value = "true";
                    else if (WriteInput == "0")
                        value = "false";
                    else
                        value = WriteInput;
                }
                else
                {
                    // The value check only asks for a nearly integer result, so it is rounded
                    // here. Otherwise the integer Parse calls below would reject a string such as
                    // "2.9999999".
                    // Without a conversion the entry is rounded as a decimal, which keeps every
                    // digit of a 64-bit value.
                    if (Type.IsInteger() && ConversionInfo.Type == ValueConversionType.None)
                        value = Math.Round(decimal.Parse(WriteInputInDecimal, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands)).ToString();
                    else if (Type.IsInteger())
                        value = Math.Round(getConvertedWriteValue()).ToString("F0");
                    else
                        value = getConvertedWriteValue().ToString();
                }

                // Each case parses the text into the exact CLR type, so a value outside that
                // type's range throws OverflowException and is reported by the generic catch
                // below.
                switch (Type)
                {
                    case global::ESIBase.IoDataType.Boolean: _io.WriteOutput(Offset, bool.Parse(value)); break;
                    case global::ESIBase.IoDataType.Single: _io.WriteOutput(Offset, float.Parse(value)); break;
                    case global::ESIBase.IoDataType.Double: _io.WriteOutput(Offset, double.Parse(value)); break;
                    case global::ESIBase.IoDataType.Int8: _io.WriteOutput(Offset, sbyte.Parse(value)); break;
                    case global::ESIBase.IoDataType.Int16: _io.WriteOutput(Offset, short.Parse(value)); break;
                    case global::ESIBase.IoDataType.Int24:
                        {
                            // BitConverter returns the bytes in machine order; on a little-endian
                            // machine the first three are the low-order ones, so -2 (FE FF FF FF)
                            // is written as FE FF FF and the fourth byte is dropped.
                            byte[] bytes = BitConverter.GetBytes(int.Parse(value));
                            _io.WriteOutput3Bytes(Offset, bytes[0], bytes[1], bytes[2]);
                            break;
                        }
                    case global::ESIBase.IoDataType.Int32: _io.WriteOutput(Offset, int.Parse(value)); break;
                    case global::ESIBase.IoDataType.Int64: _io.WriteOutput(Offset, long.Parse(value)); break;
                    case global::ESIBase.IoDataType.UInt8: _io.WriteOutput(Offset, byte.Parse(value)); break;
                    case global::ESIBase.IoDataType.UInt16: _io.WriteOutput(Offset, ushort.Parse(value)); break;
                    case global::ESIBase.IoDataType.UInt24:
                        {
                            // Same three-byte split as Int24, applied to the unsigned value.
                            byte[] bytes = BitConverter.GetBytes(uint.Parse(value));
                            _io.WriteOutput3Bytes(Offset, bytes[0], bytes[1], bytes[2]);
                            break;
                        }
                    case global::ESIBase.IoDataType.UInt32: _io.WriteOutput(Offset, uint.Parse(value)); break;
                    case global::ESIBase.IoDataType.UInt64: _io.WriteOutput(Offset, ulong.Parse(value)); break;
                }
            }
            catch (KsException e)
            {
                // A KsException carries an error that is translated and appended to the dialog
                // text, besides the log entry.
                _logger.Error(e.ToString());
                MessageBoxService.ShowDialogue(LAN.WRITE_FAILED + " " + TranslationHelper.ToTranslationWithOriginalValue(e.Error));
            }
            catch (Exception e)
            {
                // Any other failure, such as a Parse overflow or format error, is logged and shown
                // only as a general write failure.
                _logger.Error(e.ToString());
                MessageBoxService.ShowDialogue(LAN.WRITE_FAILED);
            }
        }

        /// <summary>
        /// Works in bits. Offset counts bits for Boolean and bytes for other types, so it is scaled
        /// by 8, then the type's BitLength is added and the end is compared with _io.OutputLength.
        /// Example: a type with a BitLength of 16 at Offset 3 ends at bit 3*8+16 = 40 and is
        /// rejected when OutputLength is 32; a Boolean at Offset 31 ends at bit 32 and fits.
        /// </summary>
        private bool CheckOutputLength()
        {
            if (Offset * (Type == global::ESIBase.IoDataType.Boolean ? 1 : 8) + Type.GetEnumAttribute<TypeLengthAttribute>().BitLength > _io.OutputLength)
            {
                MessageBoxService.ShowDialogue(LAN.EXCEED_OUTPUT_LENGTH);
                return false;
            }

            return true;
        }

        private bool CheckWriteValue()
        {
            try
            {
                if (Type == global::ESIBase.IoDataType.Boolean)
                {
                    // "1" and "0" are accepted directly; any other text must pass bool.Parse, and
                    // its exception is handled by the catch below.
                    if (WriteInput == "1" || WriteInput == "0")
                        return true;
                    bool.Parse(WriteInput);
                    return true;
                }

                // The value is tested after conversion, in the raw form that is actually written:
                // against the type's range and, for integer types, for being close to a whole
                // number.
                double result = getConvertedWriteValue();
                bool inRange = Type.IsInValueRange(result);
                bool integerCheckPassed = !Type.IsInteger() || result.IsNearlyInteger();
                bool checkPassed = inRange && integerCheckPassed;

                if (!checkPassed)
                {
                    // Without a conversion the entry itself is wrong, so no converted value is
                    // quoted.
                    if (ConversionInfo.Type == ValueConversionType.None)
                        MessageBoxService.ShowDialogue(string.Format(LAN.CANNOT_CONVERT_TO_TYPE, Type));
                    else if (inRange && !integerCheckPassed)
                    {
                        string errorMessage = string.Format(LAN.CANNOT_CONVERT_TO_TYPE_AFTER_CONVERSION, result, Type);
                        // Suggests an entry that lands exactly on the nearest whole raw value: the
                        // raw result is rounded and passed back through
                        // PositiveDirectionConversion. If NegativeDirectionConversion multiplies
                        // by 10 and PositiveDirectionConversion divides by 10, an entry of 1.23
                        // gives 12.3, which rounds to 12, so 1.2 is suggested.
                        errorMessage += Environment.NewLine + string.Format(LAN.TRY_ANOTHER_VALUE_INSTEAD,
                            PositiveDirectionConversion(Math.Round(result)));
                        MessageBoxService.ShowDialogue(errorMessage);
                    }
                    else
                        MessageBoxService.ShowDialogue(string.Format(LAN.CANNOT_CONVERT_TO_TYPE_AFTER_CONVERSION, result, Type));
                }
                return checkPassed;
            }
            catch (Exception)
            {
                // Any exception while parsing or converting the entry ends here with the generic
                // message and blocks the write.
                MessageBoxService.ShowDialogue(string.Format(LAN.CANNOT_CONVERT_TO_TYPE, Type));
                return false;
            }
        }

        /// <summary>
        /// Reads the output at Offset with the reader that matches Type and formats the result into
        /// CurrentValue. IsCurrentValueReadFailed tells whether CurrentValue holds data or the
        /// read-failed text.
        /// </summary>
        public override void UpdateCurrentValue()
        {
            try
            {
                // Skips the read when the variable lies outside the actual output length, leaving
                // the same state an exception would.
                if (IsOutOfActualLength)
                {
                    CurrentValue = LAN.READ_FAILED;
                    IsCurrentValueReadFailed = true;
                    return;
                }

                switch (Type)
                {
                    case global::ESIBase.IoDataType.Boolean:
                        var c_bool = _io.ReadOutputBool(Offset);
                        // Shows a Boolean as "1" or "0", the same forms Write accepts.
                        CurrentValue = Convert.ToInt16(c_bool).ToString();
                        break;
                    case global::ESIBase.IoDataType.Single:
                        var c_single = _io.ReadOutputSingle(Offset);
                        // Floating-point values always go through ConvertedValueDecimalString, so
                        // Format has no effect on them.
                        CurrentValue = ConvertedValueDecimalString(c_single);
                        break;
                    case global::ESIBase.IoDataType.Double:
                        var c_double = _io.ReadOutputDouble(Offset);
                        CurrentValue = ConvertedValueDecimalString(c_double);
                        break;
                    case global::ESIBase.IoDataType.Int8:
                        var c_int8 = _io.ReadOutputSByte(Offset);
                        // Integers use the converted decimal text when a conversion is set.
                        // Otherwise Format chooses plain decimal or uppercase hex without padding,
                        // and a negative value shows its two's-complement bits at the type width,
                        // for example -1 as "FF" for Int8.
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_int8) :
                            ((Format == NumberFormat.Decimal) ? c_int8.ToString() : c_int8.ToString("X"));
                        break;
                    case global::ESIBase.IoDataType.Int16:
                        var c_int16 = _io.ReadOutputInt16(Offset);
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_int16) :
                            ((Format == NumberFormat.Decimal) ? c_int16.ToString() : c_int16.ToString("X"));
                        break;
                    case global::ESIBase.IoDataType.Int24:
                        // Three-byte values arrive as a byte array and are widened by
                        // BytesToInteger; hex display goes through HexDecConverter with a length
                        // of 3 instead of ToString("X").
                        long c_int24 = BytesToInteger.ToLong(_io.ReadOutput3Bytes(Offset));
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_int24) :
                            ((Format == NumberFormat.Decimal) ? c_int24.ToString() : HexDecConverter.DecimalToHex(c_int24.ToString(), 3));
                        break;
                    case global::ESIBase.IoDataType.Int32:
                        var c_int = _io.ReadOutputInt32(Offset);
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_int) :
                            ((Format == NumberFormat.Decimal) ? c_int.ToString() : c_int.ToString("X"));
                        break;
                    case global::ESIBase.IoDataType.Int64:
                        var c_int64 = _io.ReadOutputInt64(Offset);
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_int64) :
                            ((Format == NumberFormat.Decimal) ? c_int64.ToString() : c_int64.ToString("X"));
                        break;
                    case global::ESIBase.IoDataType.UInt8:
                        var c_uint8 = _io.ReadOutputByte(Offset);
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_uint8) :
                            ((Format == NumberFormat.Decimal) ? c_uint8.ToString() : c_uint8.ToString("X"));
                        break;
                    case global::ESIBase.IoDataType.UInt16:
                        var c_uint16 = _io.ReadOutputUInt16(Offset);
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_uint16) :
                            ((Format == NumberFormat.Decimal) ? c_uint16.ToString() : c_uint16.ToString("X"));
                        break;
                    case global::ESIBase.IoDataType.UInt24:
                        ulong c_uint24 = BytesToInteger.ToULong(_io.ReadOutput3Bytes(Offset));
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_uint24) :
                            ((Format == NumberFormat.Decimal) ? c_uint24.ToString() : HexDecConverter.DecimalToHex(c_uint24.ToString(), 3));
                        break;
                    case global::ESIBase.IoDataType.UInt32:
                        var c_uint = _io.ReadOutputUInt32(Offset);
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_uint) :
                            ((Format == NumberFormat.Decimal) ? c_uint.ToString() : c_uint.ToString("X"));
                        break;
                    case global::ESIBase.IoDataType.UInt64:
                        var c_uint64 = _io.ReadOutputUInt64(Offset);
                        CurrentValue = (ConversionInfo.Type != ValueConversionType.None) ? ConvertedValueDecimalString(c_uint64) :
                            ((Format == NumberFormat.Decimal) ? c_uint64.ToString() : c_uint64.ToString("X"));
                        break;
                }
                // Cleared only after a successful read, so a failure flag from an earlier read
                // does not remain.
                IsCurrentValueReadFailed = false;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                CurrentValue = LAN.READ_FAILED;
                IsCurrentValueReadFailed = true;
            }
        }

        /// <summary>
        /// Parses the decimal form of the entry as a double and applies
        /// NegativeDirectionConversion, giving the raw value that CheckWriteValue tests and Write
        /// rounds when a conversion is set. This double.Parse and the decimal.Parse in Write both
        /// use the current culture.
        /// </summary>
        private double getConvertedWriteValue()
        {
            double v = double.Parse(WriteInputInDecimal);
            return NegativeDirectionConversion(v);
        }
    }
}
