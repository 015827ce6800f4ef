namespace KScope
{
    /// <summary>
    /// The command/actual channel pair whose delay ScopeVM measures after a log.
    /// </summary>
    public enum DelayType
    {
        Position,
        Velocity,
        Torque,
    }
}
