namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// Coordinate System as type of motion control and motion information.
  /// </summary>
  public enum McCoordSystem
  {
    /// <summary>
    /// Axis Coordinate system.
    /// </summary>
    mcAxisCoordSystem = 0, // Do NOT change the values.

    /// <summary>
    /// Machine Coordinate system.
    /// </summary>
    mcMachineCoordSystem = 1, // Do NOT change the values.

    /// <summary>
    /// Product Coordinate system.
    /// </summary>
    mcProductCoordSystem = 2, // Do NOT change the values.
  }
}
