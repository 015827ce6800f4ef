using SciChart.Charting.ChartModifiers;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The chart's wheel zoom, whose direction the sidebar's zoom buttons set.
    /// </summary>
    public class MouseWheelZoomModifierExt : MouseWheelZoomModifier
    {
    }
}
