namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The driver a network adapter runs. Unknown, the default, is kept by an adapter whose driver
    /// could not be looked up.
    /// </summary>
    public enum NicDriverType
    {
        Unknown,
        Windows,
        Rtx64
    }
}
