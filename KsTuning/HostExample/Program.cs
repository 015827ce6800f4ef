// An example host of the LogicLab plug-in RennoTo.RennoToMainExtension, doing LogicLab's part: it opens
// LogicLab's main window, creates the extension and the project tree's controls by their ProgIds, hands
// them LogicLab's automation object and calls them in LogicLab's order: the project is opened, the
// connection settings page is shown in the main window, an axis is added from the project tree, the
// project is built, the target is connected and the download is started. It prints what each call
// answers.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using KsTuning.RennoTo;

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

            // LogicLab's main window: it shows the pages of the project tree and owns the plug-in's dialogs.
            var mainWindow = new Form { Text = "LogicLab - " + Path.GetFileName(logicLab.ProjectPath), Width = 800, Height = 600 };
            mainWindow.Show();

            var extension = (IKLabMainExtension)Create("RennoTo.RennoToMainExtension");
            extension.Init(logicLab);
            Console.WriteLine("Init: done");

            extension.OnLoadNode(null);
            Console.WriteLine("OnLoadNode: done; sources " + string.Join(", ", logicLab.Sources.Keys));

            // The project tree's connection settings node, whose page opens in the main window.
            var settingsPage = (IConnectionSettingsCtrl)Create("RennoTo.ConnectionSettingsCtrl");
            settingsPage.Init(logicLab);
            ((Control)settingsPage).Dock = DockStyle.Fill;
            mainWindow.Controls.Add((Control)settingsPage);
            settingsPage.SetData(null);
            Application.DoEvents();
            Console.WriteLine("Connection settings page: shown");

            // The project tree's "add axis" command, which LogicLab sends to the axis tree's control.
            var axisTree = (IAxisConfigCtrl)Create("RennoTo.AxisConfigCtrl");
            axisTree.Init(logicLab);
            axisTree.AddAxis(null);
            Console.WriteLine("AddAxis: done; global variables " + string.Join(", ", logicLab.GlobalVariables.Select(v => v.Name)));

            foreach (var phase in new[] { COMPILATIONPHASE.ONSAVE, COMPILATIONPHASE.PREBUILD, COMPILATIONPHASE.POSTBUILD })
                Console.WriteLine($"CustomBuild {phase}: {extension.CustomBuild(null, phase)}");
            Console.WriteLine("Data blocks: " + string.Join(", ", logicLab.DataBlocks.Keys));

            extension.OnConnected();
            Console.WriteLine("OnConnected: done");

            var download = extension.PreDownloadHandler();
            Console.WriteLine("PreDownloadHandler: " + download + (download == enuLogLevels.LEV_OK ? " (download goes on)" : " (download refused)"));
            if (download == enuLogLevels.LEV_OK)
                Console.WriteLine("PostDownloadHandler: " + extension.PostDownloadHandler());

            extension.OnDisconnected();
            Console.WriteLine("OnDisconnected: done");

            settingsPage.OnClose("");
            mainWindow.Close();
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
