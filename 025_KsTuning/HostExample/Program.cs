// An example host of the LogicLab plug-in RennoTo.RennoToMainExtension, doing LogicLab's part: it creates
// the extension by its ProgId, hands it LogicLab's automation object (the stand-in of stubs/LogicLab) and
// calls it in LogicLab's order: the project is opened, an axis is added from the project tree, the project
// is built, the target is connected and the download is started. It prints what each call answers.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using KsTuning.RennoTo;
using RennoLix.KINGSTAR.TuningCore;

namespace LogicLabHostExample
{
    internal static class Program
    {
        /// <param name="args">The project folder; the temp folder's LogicLabHostExample by default.</param>
        [STAThread]
        private static void Main(string[] args)
        {
            var projectDirectory = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "LogicLabHostExample"));
            var deviceDirectory = Path.Combine(projectDirectory, "Device");
            Directory.CreateDirectory(deviceDirectory);
            var logicLab = new LogicLab.Automation(Path.Combine(projectDirectory, "Example.ppjs"), deviceDirectory);
            Console.WriteLine("Project: " + logicLab.ProjectPath);
            Console.WriteLine("Device:  " + logicLab.DeviceDirectory);

            var extension = (IKLabMainExtension)Create("RennoTo.RennoToMainExtension");
            extension.Init(logicLab);
            Console.WriteLine("Init: done");

            // The plug-in's dialogs are owned by LogicLab's window, which its connection settings page
            // captures when it opens; this host has no window, so the dialogs open on their own.
            LogicLabMainWindow.CaptureLogicLabWindowHandle();

            extension.OnLoadNode(null);
            Console.WriteLine("OnLoadNode: done; sources " + string.Join(", ", logicLab.Sources.Keys));

            // The project tree's "add axis" command, which LogicLab sends to the axis tree's control.
            var axisTree = (IAxisConfigCtrl)Create("RennoTo.AxisConfigCtrl");
            axisTree.Init(logicLab);
            axisTree.AddAxis(null);
            Console.WriteLine("AddAxis: done; global variables " + string.Join(", ", logicLab.GlobalVariables.Select(v => v.Name)));

            foreach (var phase in new[] { COMPILATIONPHASE.ONSAVE, COMPILATIONPHASE.PREBUILD, COMPILATIONPHASE.POSTBUILD })
                Console.WriteLine($"CustomBuild {phase}: {extension.CustomBuild(null, phase)}");
            Console.WriteLine("Data blocks: " + string.Join(", ", logicLab.DataBlocks.Keys));

            extension.OnConnected();
            var licences = RuntimeInfo.LicenseStore.CurrentLicenses;
            Console.WriteLine($"OnConnected: done; the target's licences: motion level {licences.MotionLevel}, " +
                              $"motion axes {licences.MaxMotionAxisCount}, high speed {licences.IsHighSpeedLicensed}");

            var download = extension.PreDownloadHandler();
            Console.WriteLine("PreDownloadHandler: " + download + (download == enuLogLevels.LEV_OK ? " (download goes on)" : " (download refused)"));
            if (download == enuLogLevels.LEV_OK)
                Console.WriteLine("PostDownloadHandler: " + extension.PostDownloadHandler());

            extension.OnDisconnected();
            Console.WriteLine("OnDisconnected: done");
        }

        /// <summary>
        /// The class registered for the ProgId; where the plug-in is not registered, the class of the
        /// plug-in's assembly (KsTuning.exe beside this program) that carries the ProgId.
        /// </summary>
        private static object Create(string progId)
        {
            var type = Type.GetTypeFromProgID(progId)
                ?? typeof(IKLabMainExtension).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == progId);
            return Activator.CreateInstance(type);
        }
    }
}
