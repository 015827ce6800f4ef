namespace RTX64TaskManager
{
    /// <summary>
    /// Kind of a listed process: an RTSS process, a Windows process, a Windows driver linked to the
    /// RTK, or not known.
    /// </summary>
    public enum ProcessKind
    {
        Rtss,
        Windows,
        RTK,
        Unknown
    }
}
