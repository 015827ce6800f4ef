// Stands in for the licence activation command-line tool that RTX64ActivationGUI runs from its own
// folder (Settings.ActivationCommandLineUtilityName): a licence server's client. No server answers
// here, so it refuses every licence request: no licence is installed, no key activates, no licence
// file imports, and nothing can be enabled, deleted or configured.
using System;
using System.Linq;

namespace ActivationTool
{
    internal static class Program
    {
        private const int Refused = 1;

        private static int Main(string[] args)
        {
            // The first switch names the job; -dongle, -nodongle and -novalidate only qualify it.
            var job = args.FirstOrDefault(a => a.StartsWith("-") && a != "-dongle" && a != "-nodongle" && a != "-novalidate");
            var operand = job == null ? "" : args.SkipWhile(a => a != job).Skip(1).FirstOrDefault() ?? "";
            switch (job)
            {
                case "-extendedvalidate":
                    // No licence installed: an empty list.
                    return 0;
                case "-listdongles":
                    Console.WriteLine("No dongle detected");
                    return 0;
                case "-hasndlk":
                    Console.WriteLine("NO");
                    return 0;
                case "-a":
                case "-ef":
                    Console.WriteLine("Error: {0}: activation key not found", operand);
                    return Refused;
                case "-lf":
                    Console.WriteLine("Error parsing import license file {0}", operand);
                    return Refused;
                case "-enable":
                case "-del":
                case "-w":
                    Console.WriteLine("Error: no license for product");
                    return Refused;
                default:
                    Console.WriteLine("Unknown command: {0}", string.Join(" ", args));
                    return Refused;
            }
        }
    }
}
