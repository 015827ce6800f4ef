namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Outcome of an IP address change. TargetNicNotFound is reported separately from Fail.
    /// </summary>
    public enum SetIpResult
    {
        Success,
        Fail,
        TargetNicNotFound
    }
}
