namespace KsTuning
{
    using System;
    using System.Reflection;
    using System.Threading.Tasks;

    using RennoLix.KINGSTAR.API;
    using RennoLix.KINGSTAR.Class;
    using RennoLix.KINGSTAR.Plugin;

    using log4net;

    using KsLanguage;

    /// <summary>
    /// IInputVar 인터페이스의 구현체 입니다.
    /// </summary>
    /// <seealso cref="RennoLix.KINGSTAR.Class.InputOutputVarBase" />
    /// <seealso cref="KsTuning.IInputVar" />
    public class InputVar : InputOutputVarBase, IInputVar
    {
        #region Fields

        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructors

        /// <summary>
        /// KsTuning.InputVar 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="io">IIoModel 인터페이스를 사용하여 I/O 입력 바이트 배열을 핸들합니다.</param>
        /// <param name="ioConfig">IIoConfig 인터페이스를 사용하여 C# 소프트웨어와 C 소프트웨어 간에 공유하는 IO 입력 설정에 접근합니다.</param>
        /// <param name="slaves">ISlaves 인터페이스를 사용하여 슬레이브 모니터 값에 접근합니다.</param>
        public InputVar(IIoModel io, IIoConfig ioConfig, ISlaves slaves)
            : base(io, ioConfig, slaves)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// IInputVar 개체의 기본 식별자 접두사를 가져옵니다.
        /// </summary>
        protected override string DefaultNamePrefix => "input";

        /// <summary>
        /// C# 소프트웨어가 관리하는 원하는 입력 공유 바이트 배열 길이를 가져옵니다.
        /// </summary>
        protected override uint ExpectedLength => _ioConfig.InputLength.ConfigValue;

        /// <summary>
        /// C 소프트웨어가 C# 소프트웨어와 공유하는 입력 바이트 배열의 실제 길이를 가져옵니다.
        /// </summary>
        protected override uint ActualLength => ((IIoModuleComparisonInfo)_io).InputLength;

        #endregion

        #region Methods

        /// <summary>
        /// IO 배열 입력 인덱스 Offset 에서 Value 값을 변수 Type 에 맞게 읽어 Current 에 업데이트 합니다.
        /// </summary>
        /// <returns> 이 메서드는 완료되면 비동기 작업을 반환합니다. 배열 인덱스가 유효하지 않으면 빈 결과가 반환됩니다. </returns>
        public override async Task UpdateCurrentValue()
        {
            // Every exception from the reads is caught below, so callers awaiting this task never
            // see a fault.
            try
            {
                // Checked before any read, so an offset beyond the input array the C software
                // actually shares gives a failed value instead of an attempted read.
                if (IsOutOfActualLength)
                {
                    CurrentValue = LAN.READ_FAILED;
                    IsCurrentValueReadFailed = true;

                    return;
                }

                switch (Type)
                {
                    case IoDataType.Boolean:
                        var boolValue = await _io.ReadInputBoolAsync(Offset);
                        // Convert.ToInt16 turns true into 1 and false into 0, so booleans show as
                        // "1" or "0".
                        CurrentValue = Convert.ToInt16(boolValue).ToString();
                        break;
                    case IoDataType.Single:
                        var singleValue = await _io.ReadInputSingleAsync(Offset);
                        // Floating-point values ignore Format and always use the current culture's
                        // default text.
                        CurrentValue = singleValue.ToString();
                        break;
                    case IoDataType.Double:
                        var doubleValue = await _io.ReadInputDoubleAsync(Offset);
                        CurrentValue = doubleValue.ToString();
                        break;
                    case IoDataType.Int16:
                        var int16Value = await _io.ReadInputInt16Async(Offset);
                        // Hex uses the two's-complement bits with no prefix or padding: -1 shows
                        // as "FFFF" and 10 as "A". The other integer cases follow the same rule
                        // for their own widths.
                        CurrentValue = Format == NumberFormatter.Decimal ? int16Value.ToString() : int16Value.ToString("X");
                        break;
                    case IoDataType.Int32:
                        var int32Value = await _io.ReadInputInt32Async(Offset);
                        CurrentValue = Format == NumberFormatter.Decimal ? int32Value.ToString() : int32Value.ToString("X");
                        break;
                    case IoDataType.Int64:
                        var int64Value = await _io.ReadInputInt64Async(Offset);
                        CurrentValue = Format == NumberFormatter.Decimal ? int64Value.ToString() : int64Value.ToString("X");
                        break;
                    case IoDataType.UInt16:
                        var uint16Value = await _io.ReadInputUInt16Async(Offset);
                        CurrentValue = Format == NumberFormatter.Decimal ? uint16Value.ToString() : uint16Value.ToString("X");
                        break;
                    case IoDataType.UInt32:
                        var uint32Value = await _io.ReadInputUInt32Async(Offset);
                        CurrentValue = Format == NumberFormatter.Decimal ? uint32Value.ToString() : uint32Value.ToString("X");
                        break;
                    case IoDataType.UInt64:
                        var uint64Value = await _io.ReadInputUInt64Async(Offset);
                        CurrentValue = Format == NumberFormatter.Decimal ? uint64Value.ToString() : uint64Value.ToString("X");
                        break;
                }

                // Cleared only after the switch. A type with no case here also lands here, leaving
                // CurrentValue as it was and marked as read.
                IsCurrentValueReadFailed = false;
            }
            catch (Exception ex)
            {
                // The failed value is the same marker as in the bounds check, so only this log
                // entry tells a thrown read apart from an offset out of range.
                _logger.Error(ex.ToString());
                CurrentValue = LAN.READ_FAILED;
                IsCurrentValueReadFailed = true;
            }
        }
        #endregion
    }
}
