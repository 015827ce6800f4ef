namespace RennoLix.RTX64.Monitor
{
    /// <summary>
    /// Index of each part of a PCI slot in the array that ConvertSlot returns.
    /// </summary>
    internal enum SlotPart
    {
        Bus = 0,
        Device = 1,
        Function = 2
    }
}
