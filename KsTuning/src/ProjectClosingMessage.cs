namespace KsTuning
{
    /// <summary>
    /// Sent through the default messenger when the open project closes (a new project, another
    /// project opened): running tests and moves stop.
    /// </summary>
    public class ProjectClosingMessage
    {
    }
}
