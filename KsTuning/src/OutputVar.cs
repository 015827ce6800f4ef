/*
 * Holds one output variable of the I/O image: it checks and converts text the user enters, writes
 * it at the variable's Offset through _io, and reads the current output back into CurrentValue as
 * text. Write first checks that the variable fits within _io.OutputLength, then that the text
 * converts to the variable's .NET type. It then turns "1"/"0" into boolean text or hex text into
 * decimal, and parses and writes by Type. Write failures are logged and shown in a message box.
 * Read failures are logged and flagged through CurrentValue and IsCurrentValueReadFailed.
 */
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Res = KsLanguage.LAN;

namespace KsTuning
{
    public class OutputVar : InputOutputVarBase, IOutputVar
    {
        public OutputVar(IIoModel io, IIoConfig ioConfig, ISlaves slaves) : base(io, ioConfig, slaves)
        {
        }

        protected override string DefaultNamePrefix { get { return "output"; } }

        /// <summary>
        /// The configured output length, while ActualLength below comes from the live _io model.
        /// </summary>
        protected override uint ExpectedLength => _ioConfig.OutputLength.ConfigValue;

        protected override uint ActualLength => _io.OutputLength;

        private string _outputValue;
        public string OutputValue
        {
            get
            {
                return _outputValue;
            }

            set
            {
                // Ordinal comparison skips the change notification when the text is unchanged,
                // null to null included.
                if (string.Equals(_outputValue, value, StringComparison.Ordinal))
                {
                    return;
                }
                _outputValue = value;
                RaisePropertyChanged(nameof(OutputValue));
            }
        }

        /// <summary>
        /// Returns without writing when either check fails, and each check shows its own message. A
        /// parse or write exception is logged and reported with WRITE_FAILED, so nothing propagates
        /// to the awaiting caller.
        /// </summary>
        public async Task Write()
        {
            try
            {
                if (!CheckOutputLength())
                {
                    return;
                }
                if (!CheckOutputValue())
                {
                    return;
                }

                string valueToWrite;
                if (Type == IoDataType.Boolean)
                {
                    // bool.Parse accepts only forms of "true"/"false", so the "1"/"0" that
                    // UpdateCurrentValue displays are mapped here. Any other text passes through
                    // unchanged for bool.Parse to judge.
                    if (OutputValue == "1")
                    {
                        valueToWrite = "true";
                    }
                    else if (OutputValue == "0")
                    {
                        valueToWrite = "false";
                    }
                    else
                    {
                        valueToWrite = OutputValue;
                    }
                }
                else
                {
                    // Hex input is turned into decimal text for the variable's .NET type, so the
                    // single decimal Parse call per case below serves both formats.
                    valueToWrite = Format == NumberFormat.Hexadecimal ?
                    NumberFormatHelper.HexToDecimal(OutputValue, Type.GetEnumAttribute<DotNetTypeAttribute>().DotNetType) : OutputValue;
                }

                switch (Type)
                {
                    case IoDataType.Boolean:
                        await _io.WriteOutputAsync(Offset, bool.Parse(valueToWrite));
                        break;
                    case IoDataType.Single:
                        await _io.WriteOutputAsync(Offset, float.Parse(valueToWrite));
                        break;
                    case IoDataType.Double:
                        await _io.WriteOutputAsync(Offset, double.Parse(valueToWrite));
                        break;
                    case IoDataType.Int16:
                        await _io.WriteOutputAsync(Offset, short.Parse(valueToWrite));
                        break;
                    case IoDataType.Int32:
                        await _io.WriteOutputAsync(Offset, int.Parse(valueToWrite));
                        break;
                    case IoDataType.Int64:
                        await _io.WriteOutputAsync(Offset, long.Parse(valueToWrite));
                        break;
                    case IoDataType.UInt16:
                        await _io.WriteOutputAsync(Offset, ushort.Parse(valueToWrite));
                        break;
                    case IoDataType.UInt32:
                        await _io.WriteOutputAsync(Offset, uint.Parse(valueToWrite));
                        break;
                    case IoDataType.UInt64:
                        await _io.WriteOutputAsync(Offset, ulong.Parse(valueToWrite));
                        break;
                    // Types not listed here are neither written nor reported.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                KMessageBox.Show(Locator.MainWindow, Res.WRITE_FAILED);
            }
        }

        private bool CheckOutputLength()
        {
            // Non-boolean offsets are scaled by 8 before the type's TypeLength is added. For
            // example, an Int16 at offset 3 ends at 24 plus its TypeLength, and a Boolean at
            // offset 3 ends at 3 plus its TypeLength. Only that end is compared with
            // _io.OutputLength, and an end exactly equal to it passes.
            var length = Offset * (Type == IoDataType.Boolean ? 1 : 8) + Type.GetEnumAttribute<TypeLengthAttribute>().Length;
            if (length > _io.OutputLength)
            {
                KMessageBox.Show(Locator.MainWindow, Res.EXCEED_OUTPUT_LENGTH);
                return false;
            }
            return true;
        }

        private bool CheckOutputValue()
        {
            var type = Type.GetEnumAttribute<DotNetTypeAttribute>().DotNetType;
            try
            {
                // For booleans, "1"/"0" return at once. Other text must survive bool.Parse, which
                // throws into the catch, and then also goes through the converter check below.
                if (type == typeof(bool))
                {
                    if (OutputValue == "1" || OutputValue == "0")
                    {
                        return true;
                    }
                    bool.Parse(OutputValue);
                }
                // Hex text is converted first so the TypeConverter sees decimal. Bad format or
                // overflow from either step lands in the catch. The converted result is discarded,
                // because only whether conversion throws matters.
                var value = Format == NumberFormat.Hexadecimal ?
                    NumberFormatHelper.HexToDecimal(OutputValue, Type.GetEnumAttribute<DotNetTypeAttribute>().DotNetType) : OutputValue;
                TypeDescriptor.GetConverter(type).ConvertFrom(value);
                return true;
            }
            catch (Exception)
            {
                // The Type enum value is formatted into the message so the user sees which type
                // rejected the text.
                KMessageBox.Show(Locator.MainWindow, string.Format(Res.CANNOT_CONVERT_TO_TYPE, Type));
                return false;
            }
        }

        /// <summary>
        /// Booleans are shown as "1"/"0", the same text Write accepts. Integer types are shown in
        /// uppercase hex without a prefix unless Format is Decimal, while Single and Double are
        /// always shown as decimal text.
        /// </summary>
        public override async Task UpdateCurrentValue()
        {
            try
            {
                // A variable outside the actual output length is marked failed without touching
                // _io.
                if (IsOutOfActualLength)
                {
                    CurrentValue = Res.READ_FAILED;
                    IsCurrentValueReadFailed = true;
                    return;
                }
                switch (Type)
                {
                    case IoDataType.Boolean:
                        CurrentValue = Convert.ToInt16(await _io.ReadOutputBoolAsync(Offset)).ToString();
                        break;
                    case IoDataType.Single:
                        CurrentValue = (await _io.ReadOutputSingleAsync(Offset)).ToString();
                        break;
                    case IoDataType.Double:
                        CurrentValue = (await _io.ReadOutputDoubleAsync(Offset)).ToString();
                        break;
                    case IoDataType.Int16:
                        var int16 = await _io.ReadOutputInt16Async(Offset);
                        CurrentValue = Format == NumberFormat.Decimal ? int16.ToString() : int16.ToString("X");
                        break;
                    case IoDataType.Int32:
                        var int32 = await _io.ReadOutputInt32Async(Offset);
                        CurrentValue = Format == NumberFormat.Decimal ? int32.ToString() : int32.ToString("X");
                        break;
                    case IoDataType.Int64:
                        var int64 = await _io.ReadOutputInt64Async(Offset);
                        CurrentValue = Format == NumberFormat.Decimal ? int64.ToString() : int64.ToString("X");
                        break;
                    case IoDataType.UInt16:
                        var uInt16 = await _io.ReadOutputUInt16Async(Offset);
                        CurrentValue = Format == NumberFormat.Decimal ? uInt16.ToString() : uInt16.ToString("X");
                        break;
                    case IoDataType.UInt32:
                        var uInt32 = await _io.ReadOutputUInt32Async(Offset);
                        CurrentValue = Format == NumberFormat.Decimal ? uInt32.ToString() : uInt32.ToString("X");
                        break;
                    case IoDataType.UInt64:
                        var uInt64 = await _io.ReadOutputUInt64Async(Offset);
                        CurrentValue = Format == NumberFormat.Decimal ? uInt64.ToString() : uInt64.ToString("X");
                        break;
                    default:
                        // An unlisted type leaves CurrentValue as it was, yet the failure flag is
                        // still cleared below.
                        break;
                }
                IsCurrentValueReadFailed = false;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                CurrentValue = Res.READ_FAILED;
                IsCurrentValueReadFailed = true;
            }
        }

        /// <summary>
        /// Logger named after the declaring type, shared by every instance.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
