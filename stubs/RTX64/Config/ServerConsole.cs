// Stands in for the real-time subsystem's side: its server console settings (the console that shows RTSS
// programs' output and logs it). They live as ServerConsole.* keys in subsystem.txt of the stand-in's state
// folder (see StandIn.cs); an unset key reads as its default.
using System;
using System.IO;

namespace RennoLix.RTX64.Config
{
    public class ServerConsole : RTX64Object
    {
        public ServerConsole() : base("Config.ServerConsole")
        {
        }

        private void Set(string name, object value)
        {
            StandIn.Set("ServerConsole." + name, value);
            OnNotifyPropertyChanged(name);
        }

        public bool DisplayUserInterface
        {
            get => StandIn.Get("ServerConsole.DisplayUserInterface", true);
            set => Set(nameof(DisplayUserInterface), value);
        }

        public bool UsePerProcessConsoles
        {
            get => StandIn.Get("ServerConsole.UsePerProcessConsoles", false);
            set => Set(nameof(UsePerProcessConsoles), value);
        }

        public bool AutoClose
        {
            get => StandIn.Get("ServerConsole.AutoClose", false);
            set => Set(nameof(AutoClose), value);
        }

        public bool StartMinimized
        {
            get => StandIn.Get("ServerConsole.StartMinimized", false);
            set => Set(nameof(StartMinimized), value);
        }

        public bool LogDataToFile
        {
            get => StandIn.Get("ServerConsole.LogDataToFile", false);
            set => Set(nameof(LogDataToFile), value);
        }

        public ushort TCPPort
        {
            get => (ushort)StandIn.Get("ServerConsole.TCPPort", 3011u);
            set => Set(nameof(TCPPort), value);
        }

        /// <summary>Characters of output a console keeps.</summary>
        public uint DisplayBufferSize
        {
            get => StandIn.Get("ServerConsole.DisplayBufferSize", 5000u);
            set => Set(nameof(DisplayBufferSize), value);
        }

        /// <summary>Megabytes the log folder may hold.</summary>
        public uint LogFolderMaxSize
        {
            get => StandIn.Get("ServerConsole.LogFolderMaxSize", 100u);
            set => Set(nameof(LogFolderMaxSize), value);
        }

        public string LogFolder
        {
            get => StandIn.Get("ServerConsole.LogFolder", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RennoLix", "RTX64", "Logs"));
            set => Set(nameof(LogFolder), value);
        }

        /// <summary>Restores every setting to its default.</summary>
        public void Reset()
        {
            foreach (string name in new[] { nameof(DisplayUserInterface), nameof(UsePerProcessConsoles), nameof(AutoClose), nameof(StartMinimized),
                nameof(LogDataToFile), nameof(TCPPort), nameof(DisplayBufferSize), nameof(LogFolderMaxSize), nameof(LogFolder) })
            {
                StandIn.Unset("ServerConsole." + name);
                OnNotifyPropertyChanged(name);
            }
        }
    }
}
