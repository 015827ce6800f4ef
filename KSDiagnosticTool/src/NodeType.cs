namespace DiagnosticTool
{
    /// <summary>
    /// Indicate drawable <see cref="NodeDrawingInfo"/> type
    /// </summary>
    public enum NodeDrawingType
    {
        Master,
        Device,
        /// <summary>
        /// Unlike NodeType, there is no None, because every drawn item has a concrete kind.
        /// </summary>
        Port,
    }

    /// <summary>
    /// Tell which <see cref="RedundancyType"/> is used
    /// </summary>
    public enum RedundancyType
    {
        None,
        SecondaryNic,
        SlavePort,
    }

    public enum RedundancyFlag
    {
        /// <summary>
        /// Each member names the port through which a redundancy adapter is connected.
        /// </summary>
        NoRedundancyAdapterConnected,
        P1RedundancyAdapterConnected,
        P2RedundancyAdapterConnected,
        P3RedundancyAdapterConnected,
    }

    public enum LoopControl
    {
        /// <summary>
        /// Sets how a port's loop is handled, either automatic or forced open or closed.
        /// </summary>
        Auto,
        AutoClose,
        Open,
        Close
    }
}
