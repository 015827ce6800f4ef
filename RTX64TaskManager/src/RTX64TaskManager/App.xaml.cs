// App.xaml.cs
//

using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using Logging;

namespace RTX64TaskManager
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;

    public partial class App
    {
        /// <summary>
        /// The exception hook is attached before any argument is read, so it is already registered
        /// while ProcessCommandLine runs.
        /// </summary>
        private App()
        {
            Rtx64Exception.AttachUnhandledExceptions();

            string[] CommandLineArguments = System.Environment.GetCommandLineArgs();

            // Element 0 of GetCommandLineArgs is the program path, so a length of 1 means no
            // arguments were given and the constructor returns to normal startup.
            if (CommandLineArguments.Length == 1)
                return;

            // Process the command line....
            ProcessCommandLine(CommandLineArguments);
        }

        /// <summary>
        /// Reads flag and value pairs, then launches the named file and ends the process through
        /// Environment.Exit on every path, so it never returns. Exit codes: -1 for a missing value
        /// or a repeated -allocstartup or -affinity, -2 for a repeated -idealprocessor, -3 for
        /// other repeats, -4 for an unknown flag, -5 for no -filename, the Win32 error on a failed
        /// launch, and 0 on success.
        /// </summary>
        static void ProcessCommandLine(IList<string> args)
        {
            ulong affinityMask = 0;
            int idealProcessor = 0;
            string CommandLine = "";
            bool AffinityMaskPassedIn = false;
            bool IdealProcessorPassedIn = false;
            bool FileNamePassedIn = false;
            bool ParametersPassedIn = false;
            bool CommitSizePassedIn = false;
            bool ExpandSizePassedIn = false;
            bool AllocStartupPassedIn = false;
            uint commitSize = 0;
            uint expandSize = 0;
            string fileName = "";
            // Starts at 1 to skip the program path in element 0.
            int argCount = 1;
            bool isRtss = false;
            bool StartAllocStartup = false;

            while (argCount < args.Count)
            {
                string nextArg = args[argCount++];

                // Each flag needs at least one argument after it. Example: "app.exe -filename" has
                // a count of 2; after the flag is read, argCount is 2, so the process exits with
                // -1.
                if (argCount >= args.Count)
                    System.Environment.Exit(-1);

                // Only flag names are lowered, so they match in any case; values are used as
                // typed.
                switch (nextArg.ToLower())
                {
                    case "-allocstartup":
                        if (AllocStartupPassedIn)
                        {
                            Log.Instance.Write("AllocStartup specified more than once!");
                            System.Environment.Exit(-1);
                        }
                        // A value that fails to parse sets the out variable to its default (false
                        // or 0) and is still counted as given.
                        bool.TryParse(args[argCount++], out StartAllocStartup);
                        AllocStartupPassedIn = true;
                        break;
                    case "-affinity":
                        if (AffinityMaskPassedIn)
                        {
                            Log.Instance.Write("AffinitMask specified more than once!");
                            System.Environment.Exit(-1);
                        }
                        ulong.TryParse(args[argCount++], out affinityMask);
                        AffinityMaskPassedIn = true;
                        break;
                    case "-idealprocessor":
                        if (IdealProcessorPassedIn)
                        {
                            Log.Instance.Write("Ideal processor specified more than once!");
                            System.Environment.Exit(-2);
                        }
                        int.TryParse(args[argCount++], out idealProcessor);
                        IdealProcessorPassedIn = true;
                        break;
                    case "-filename":
                        if (FileNamePassedIn)
                        {
                            Log.Instance.Write("Command line specified more than once!");
                            System.Environment.Exit(-3);
                        }
                        fileName = args[argCount++];
                        // Double quotes are removed before the extension test; an extension of
                        // ".rtss" in any case selects the RTSS launch path below.
                        fileName = fileName.Replace("\"", "");
                        FileInfo f = new FileInfo(fileName);
                        isRtss = String.Compare(f.Extension, ".rtss", StringComparison.CurrentCultureIgnoreCase) == 0;
                        FileNamePassedIn = true;
                        break;
                    case "-parameters":
                        if (ParametersPassedIn)
                        {
                            Log.Instance.Write("Parameters specified more than once!");
                            System.Environment.Exit(-3);
                        }
                        ParametersPassedIn = true;
                        // Takes every remaining argument joined by single spaces, so this must be
                        // the last flag; later flags are passed to the program. Example:
                        // "-parameters a b" builds "a b " and then trims it to "a b".
                        StringBuilder p = new StringBuilder();
                        while( argCount < args.Count )
                        {
                            p.AppendFormat("{0} ", args[argCount++]);
                        }
                        // Remove trailing space
                        p.Length -= 1;
                        CommandLine = p.ToString();
                        break;
                    case "-commitsize":
                        if (CommitSizePassedIn)
                        {
                            Log.Instance.Write("Memory commit size specified more than once!");
                            System.Environment.Exit(-3);
                        }
                        CommitSizePassedIn = true;
                        uint.TryParse(args[argCount++], out commitSize);
                        break;
                    case "-expandsize":
                        if (ExpandSizePassedIn)
                        {
                            Log.Instance.Write("Memory expand size specified more than once!");
                            System.Environment.Exit(-3);
                        }
                        ExpandSizePassedIn = true;
                        uint.TryParse(args[argCount++], out expandSize);
                        break;
                    default:
                        Log.Instance.WriteFormat("Invalid parameter {0}!", nextArg);
                        System.Environment.Exit(-4);
                        break;
                }
            }

            // Every other option is optional, but without a file name nothing can be launched.
            if (!FileNamePassedIn)
            {
                Log.Instance.Write("FileName not specified!");
                System.Environment.Exit(-5);
            }
            if( isRtss )
            {
                if( !Launch.LaunchRtssProgram(fileName, affinityMask, idealProcessor, commitSize, expandSize, CommandLine, StartAllocStartup))
                {
                    // The Win32 error is read right after the failed launch and used both in the
                    // log and as the process exit code.
                    int errorCode = Marshal.GetLastWin32Error();
                    Log.Instance.WriteFormat("Error Launching {0}\n{1}", fileName, errorCode);
                    System.Environment.Exit(errorCode);
                }
            }
            else
            {
                // Commit size, expand size and the -allocstartup value are passed only to the RTSS
                // launch; Windows programs get the file, affinity, ideal processor and parameters.
                if( !Launch.LaunchWindowsProgram(fileName, affinityMask, idealProcessor, CommandLine, true))
                {
                    int errorCode = Marshal.GetLastWin32Error();
                    Log.Instance.WriteFormat("Error Launching {0}\n{1}", fileName, errorCode);
                    System.Environment.Exit(errorCode);
                }
            }
            // A successful launch ends the process with 0, so no window is shown when a file name
            // was given.
            System.Environment.Exit(0);
        }
    }
}
