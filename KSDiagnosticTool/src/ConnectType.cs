namespace DiagnosticTool
{
    /// <summary>
    /// Define a type of a connection between nodes like a slave or a nic
    /// </summary>
    public enum ConnectType
    {
        /// <summary>
        /// What is linked at the far end of a port; None means nothing is connected.
        /// </summary>
        None,
        Slave,
        PrimaryNic,
        SecondaryNic,
    }
}
