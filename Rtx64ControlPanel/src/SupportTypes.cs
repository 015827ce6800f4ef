using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Rtx64ControlPanel
{
    /// <summary>State of the Visual Studio remote tools in one version folder.</summary>
    internal enum VSStatus
    {
        ToolsNotInstalled,
        ToolsInstalled,
        ToolsConfigured
    }

    /// <summary>What the user chose in the dialog shown before the subsystem stops.</summary>
    public enum ForceStopSubsystemChoice
    {
        Cancel,
        ForceStop
    }

    /// <summary>Sent with the events that poll the subsystem while it starts or stops.</summary>
    public class TransitioningStateEventArgs : EventArgs
    {
        public TransitioningStateEventArgs(int pollingInterval)
        {
            PollingInterval = pollingInterval;
        }

        /// <summary>Milliseconds between two reads of the subsystem's state.</summary>
        public int PollingInterval { get; }
    }

    /// <summary>One page found by the search box, with the tasks on it that matched.</summary>
    public class SearchResult
    {
        public string PageName { get; set; }
        public string PageLocation { get; set; }
        public string ToolTip { get; set; }
        public string Icon { get; set; }
        public List<string> Tasks { get; } = new List<string>();
    }

    /// <summary>Maps an enum's [Description] text (or its name) back to the value.</summary>
    public static class EnumDescriptionConverters
    {
        public static T GetValueFromDescription<T>(string description, T defaultValue) where T : struct
        {
            foreach (var field in typeof(T).GetFields().Where(f => f.IsLiteral))
            {
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (string.Equals(attribute?.Description, description, StringComparison.CurrentCultureIgnoreCase) ||
                    string.Equals(field.Name, description, StringComparison.CurrentCultureIgnoreCase))
                {
                    return (T)field.GetValue(null);
                }
            }
            return defaultValue;
        }
    }

    /// <summary>The screen a window stands on, in WPF units.</summary>
    public class WpfScreen
    {
        readonly System.Windows.Forms.Screen _screen;

        WpfScreen(System.Windows.Forms.Screen screen)
        {
            _screen = screen;
        }

        public static WpfScreen GetScreenFrom(Window window)
        {
            var handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            return new WpfScreen(System.Windows.Forms.Screen.FromHandle(handle));
        }

        public static WpfScreen Primary => new WpfScreen(System.Windows.Forms.Screen.PrimaryScreen);

        public Rect WorkingArea => new Rect(_screen.WorkingArea.X, _screen.WorkingArea.Y, _screen.WorkingArea.Width, _screen.WorkingArea.Height);
    }
}

namespace Rtx64ControlPanel
{
    /// <summary>The Win32 error codes the Control Panel tells apart.</summary>
    internal static class HResult
    {
        internal const int ERROR_FILE_NOT_FOUND = 2;
    }
}
