namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The step of a conversion that failed; the steps after it are not run.
    /// </summary>
    public enum NicConversionError
    {
        None,
        DriverUpdateError,
        Rtx64NicAddRemoveError,
        KsRegistryError,
        SetNicIdealProcessorError
    }
}
