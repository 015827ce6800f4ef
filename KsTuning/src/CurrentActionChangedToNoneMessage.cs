namespace KsTuning
{
    /// <summary>
    /// Gets send to components to let them update their Buttons
    /// </summary>
    public class CurrentActionChangedToNoneMessage { }
}
