namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Where an adapter starts from when it is given to KINGSTAR: already in the real-time
    /// interface set, still on its Windows driver, or on the real-time driver outside the set.
    /// </summary>
    public enum ToKsNicCase
    {
        None,
        FromWindowsDriver,
        FromRtxNicSet
    }
}
