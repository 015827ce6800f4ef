namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleConfigValidator
    {
        /// <summary>
        /// Only blocks non-numeric text; value range checks happen in the property setters.
        /// </summary>
        string Validate_Index(string textInput); // 숫자나 소숫점이 아닌 값 입력을 방지하기 위함. 값 검증은 Setter에서.
        string Validate_Alias(string textInput);  // 숫자나 소숫점이 아닌 값 입력을 방지하기 위함. 값 검증은 Setter에서.
        string Validate_InputLenght(string textInput);  // 숫자나 소숫점이 아닌 값 입력을 방지하기 위함. 값 검증은 Setter에서.
        string Validate_OutputLenght(string textInput);  // 숫자나 소숫점이 아닌 값 입력을 방지하기 위함. 값 검증은 Setter에서.
        /// <summary>
        /// Revalidates every module index together, since duplicates depend on all of them.
        /// </summary>
        void TriggerValidation_AllIndexes();
        /// <summary>
        /// Revalidates every alias together, for the same cross-module reason.
        /// </summary>
        void TriggerValidation_AllAliases();
    }
}
