namespace RennoLix.RTX64Base
{
    /// <summary>
    /// Shared network limits for RTX64 callers.
    /// </summary>
    public static class RTX64Network
    {
        public const int MAX_IPS_PER_INTERFACE = 12;
    }
}
