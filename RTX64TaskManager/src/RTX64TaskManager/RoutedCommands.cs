/*
 * Declares shared routed UI commands, each created once as a static field with display text, a
 * name and RoutedCommands as its owner type, so markup and code-behind refer to the same
 * instances.
 */
using System.Windows.Input;

namespace RTX64TaskManager
{
    public static class RoutedCommands 
    {
        public static readonly RoutedUICommand LaunchSetColumnsCmd = new RoutedUICommand("LaunchSetColumns", "LaunchSetColumnsCmd", typeof(RoutedCommands));
        public static readonly RoutedUICommand SetRefreshRateCommand = new RoutedUICommand("SetRefreshRate", "SetRefreshRateCmd", typeof(RoutedCommands));
        public static readonly RoutedUICommand AboutCmd = new RoutedUICommand("About", "AboutCmd", typeof(RoutedCommands));
        public static readonly RoutedUICommand StartTaskCmd = new RoutedUICommand("StartTask", "StartTaskCmd", typeof(RoutedCommands));
        public static readonly RoutedUICommand RefreshCmd = new RoutedUICommand("Refresh", "RefreshCmd", typeof(RoutedCommands));
    }
}
