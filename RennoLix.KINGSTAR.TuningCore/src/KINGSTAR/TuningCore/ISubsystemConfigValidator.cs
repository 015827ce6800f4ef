namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISubsystemConfigValidator
    {
        /// <summary>
        /// Only blocks non-numeric text; value checks are done in the setters.
        /// </summary>
        string Validate_RequestedAxisCount(string textInput); // 숫자가 아닌 값 입력을 방지하기 위함. 값 검증은 Setter에서.
        string Validate_RequestedIoCount(string textInput); // 숫자가 아닌 값 입력을 방지하기 위함. 값 검증은 Setter에서.
        string Validate_ConnectionTimeoutSecond(string textInput); // 숫자가 아닌 값 입력을 방지하기 위함. 값 검증은 Setter에서.
    }
}
