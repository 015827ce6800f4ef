using System;
using System.Windows;

namespace RTX64TaskManager
{
    /// <summary>
    /// Holds the styles that code-built elements look up by key (Theme.xaml).
    /// </summary>
    public class ThemeManager
    {
        public ResourceDictionary CurrentThemeDictionary { get; } =
            (ResourceDictionary)Application.LoadComponent(new Uri("/RTX64TaskManager;component/Theme.xaml", UriKind.Relative));
    }

    /// <summary>
    /// Subsystem settings that decide which parts of the dialogs are shown.
    /// </summary>
    public static class ThemeEventClass
    {
        /// <summary>True when the subsystem gives RTSS processes local memory (MSpaces).</summary>
        public static bool GetIsLocalMemoryEnabled()
        {
            using (var subsystem = new RennoLix.RTX64.Config.Subsystem())
                return subsystem.EnableLocalMemory;
        }
    }
}
