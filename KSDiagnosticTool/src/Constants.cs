namespace DiagnosticTool;

/// <summary>
/// Indicate shared value across testing project
/// </summary>
public static class Constants
{
    /// <summary>
    /// Shared device address used by tests.
    /// </summary>
    public const ushort ADDR1001 = 1001;

}
