namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    /// <summary>
    /// Previous and Next name the cycles before and after the current profile.
    /// </summary>
    public enum ProfileType
    {
        Previous,
        Current,
        Next,
    }
}
