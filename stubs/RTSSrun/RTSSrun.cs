// Stands in for RTSSrun, the real-time subsystem's command-line tool that starts an RTSS image:
// RTSSrun [/a affinity] [/p processor] file.rtss [arguments]. It starts the image through the real-time subsystem's
// stand-in (RTProcess.Start: its process table, and launch.txt for the program that serves the image). The image
// path is read as written for Windows, where a backslash separates folders.
using System;
using System.IO;
using System.Linq;
using RennoLix.RTX64.RTAPI.Diagnostics;

namespace RennoLix.RTX64.RTSSrun
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            ulong affinity = 0;
            uint processor = 0;
            int i = 0;
            for (; i + 1 < args.Length && (args[i] == "/a" || args[i] == "/p"); i += 2)
            {
                if (args[i] == "/a")
                    affinity = ulong.Parse(args[i + 1]);
                else
                    processor = uint.Parse(args[i + 1]);
            }
            if (i >= args.Length)
            {
                Console.Error.WriteLine("usage: RTSSrun [/a affinity] [/p processor] file.rtss [arguments]");
                return 1;
            }
            try
            {
                RTProcess process = RTProcess.Start(args[i].Replace('\\', Path.DirectorySeparatorChar), string.Join(" ", args.Skip(i + 1)), affinity, processor);
                Console.WriteLine("RTSSrun: started " + args[i] + " as process " + process.Id);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("RTSSrun: " + e.Message);
                return 1;
            }
        }
    }
}
