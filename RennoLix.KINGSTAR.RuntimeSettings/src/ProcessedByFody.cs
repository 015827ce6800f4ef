/// <summary>
/// Holds two internal string constants naming Fody and PropertyChanged version strings.
/// </summary>
internal class ProcessedByFody
{
    internal const string FodyVersion = "6.0.0.0";
    internal const string PropertyChanged = "3.1.3.0";
}
