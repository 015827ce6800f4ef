namespace ESIBase43
{
    public interface ISyncMangerType
    {
        /// <summary>
        /// Holds the sync manager direction as text, such as Inputs or Outputs.
        /// </summary>
        string Type { get; } // Type of the slave SM Inputs /Outputs
    }
}
