/*
 * Starts programs either as ordinary Windows processes or as RTSS processes, each with a given
 * affinity mask and ideal processor. The Windows path creates the process suspended through native
 * CreateProcess, applies the affinity mask and the primary thread's ideal processor, then resumes
 * the thread. A failure in any of those three steps terminates the new process. When creation
 * needs elevation, the current executable is relaunched with the runAs verb and the launch
 * settings as arguments, and its exit code decides the result. The RTSS path validates the same
 * inputs plus a length limit and hands everything to RTProcess.Start. Both paths report the
 * failures they detect by showing or logging them and returning false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq.Expressions;
using System.Security;
using System.Windows;

using RennoLix.RTX64;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.Config;

namespace RTX64TaskManager
{
    public static class Launch
    {
        // `MAX_PATH' doesn't seem to be defined anywhere in the .NET framework so we use this instead.
        // reference:
        // https://docs.microsoft.com/en-us/windows/win32/fileio/maximum-file-path-limitation
        private const int MAX_PATH = 260;

        /// <summary>
        /// Launches Windows program
        /// </summary>
        public static bool LaunchWindowsProgram(string fileName, UInt64 affinity, int idealprocessor, string parameters, bool displayErrors = true)
        {
            using (new Logging.Trace(fileName, affinity, idealprocessor, parameters, displayErrors))
            {
                // A zero mask is rejected before any process is created.
                if (affinity == 0)
                {
                    Rtx64Exception.DisplayException(RTX64TaskManager.Properties.Resources.InvalidAffinityMask);
                    return false;
                }

                // The ideal processor must be one of the mask's bits. For example, idealprocessor
                // 2 gives idealMask 0x4, which passes with affinity 0x6 but fails with 0x3.
                ulong idealMask = 0x1UL << idealprocessor;
                if ( (idealMask & affinity) != idealMask)
                {
                    Rtx64Exception.DisplayException(RTX64TaskManager.Properties.Resources.InvalidIdealProcessor);
                    return false;
                }

                StringBuilder fileAndParams = new StringBuilder();
                // The program path is quoted so a path with spaces stays one token on the command
                // line. With empty parameters, the trailing space is trimmed off.
                fileAndParams.AppendFormat("\"{0}\" {1}", fileName, parameters);
                string fileAndParamsString = fileAndParams.ToString().Trim();
                //Necessary or the program like cmd.exe will start under the //path of the RTXTaskMgr
                var workingDir = new FileInfo(fileName).Directory?.FullName;
                NativeMethods.StartupInfo startupInfo = new NativeMethods.StartupInfo(NativeMethods.WindowShowFlags.SwShowdefault);
                NativeMethods.ProcessInformation processInfo;
                
                NativeMethods.SecurityAttributes processAttributes = new NativeMethods.SecurityAttributes(),
                                                 threadAttributes = new NativeMethods.SecurityAttributes();
                // nLength must hold the marshaled size of the structure, as the Win32
                // SECURITY_ATTRIBUTES layout requires.
                processAttributes.nLength = Marshal.SizeOf(processAttributes);
                threadAttributes.nLength = Marshal.SizeOf(threadAttributes);
                
                // The process is created suspended so the affinity mask and ideal processor are in
                // place before it runs. The null application name makes Windows take the program
                // from the quoted command line.
                bool created = NativeMethods.CreateProcess(null, fileAndParamsString, ref processAttributes,
                    ref threadAttributes, false, Convert.ToUInt32(NativeMethods.DwCreationFlag.CreateSuspended), IntPtr.Zero,
                    workingDir, ref startupInfo, out processInfo);

                if (created == false)
                {
                    // Read immediately after the failed call, before any other native call can
                    // overwrite the last error.
                    int caughtError = Marshal.GetLastWin32Error();
                    // For this code, this tool is started again elevated through the runAs verb,
                    // and the launch settings are passed as its own arguments.
                    if (caughtError == 0x000002E4) //ERROR_ELEVATION_REQUIRED 740
                    {
                        //The app should be the one to handle this but as a default we can add quotes if the filename has spaces and no quotes                        
                        if (fileName.Contains(" ") && !fileName.Contains(@""""))
                            fileName = @"""" + fileName + @"""";

                        using (var process = new System.Diagnostics.Process())
                        {
                            // Configure the process using the StartInfo properties.
                            process.EnableRaisingEvents = true;
                            // Shell execution is required for the runAs verb. The parameters
                            // follow -parameters unquoted, so they arrive as further arguments.
                            process.StartInfo = new ProcessStartInfo(Assembly.GetEntryAssembly().Location)
                            {
                                UseShellExecute = true,
                                Verb = "runAs",
                                //This variable should pertrain to hte RTXTaskManager and not the program that we are trying to run.
                                Arguments = string.IsNullOrEmpty(parameters)
                                    ? $"-affinity {affinity} -idealprocessor {idealprocessor} -filename {fileName}"
                                    : $"-affinity {affinity} -idealprocessor {idealprocessor} -filename {fileName} -parameters {parameters}"
                            };
                            try
                            {
                                process.Start();
                                // Waits for the elevated instance to finish so that its exit code
                                // can stand for the launch result, where 0 means success.
                                process.WaitForExit();
                            }
                            catch (Exception ex)
                            {
                                // Process.Start throws here when the elevated start fails,
                                // including when the elevation prompt is declined.
                                string exBuilder = string.Format(RTX64TaskManager.Properties.Resources.ErrorLaunchingElevatedProcess, fileAndParamsString, Rtx64Exception.GetExtendedExceptionMessage(ex));
                                // With displayErrors false the message only goes to the log, so no
                                // dialog appears.
                                if (displayErrors)
                                    Rtx64Exception.DisplayException(exBuilder);
                                else
                                Logging.Log.Instance.Write(exBuilder);
                                return false;
                            }

                            var rtn = process.ExitCode;
                            if (rtn == 0)
                                return true;
                            string builder = string.Format(
                                RTX64TaskManager.Properties.Resources.ErrorLaunchingElevatedProcess, fileAndParamsString,
                                rtn);
                            if (displayErrors)
                                Rtx64Exception.DisplayException(builder);
                            else
                            Logging.Log.Instance.Write(builder);
                            return false;
                        }

                    }

                    // All other creation errors are shown, whatever displayErrors says, with the
                    // Win32 error code in the message.
                    Rtx64Exception.DisplayException(
                        string.Format(RTX64TaskManager.Properties.Resources.ErrorLaunchingWindowsProcess,
                            fileAndParamsString, caughtError));

                    return false;
                }
                // The mask is passed as a pointer-sized value, which holds all 64 bits in a 64-bit
                // process.
                if (!NativeMethods.SetProcessAffinityMask(processInfo.hProcess, new System.UIntPtr(affinity)))
                {
                    string builder = RTX64TaskManager.Properties.Resources.ErrorSettingWindowsAffinityMask;
                    if (displayErrors)
                        Rtx64Exception.DisplayException(builder);
                    else
                        Logging.Log.Instance.Write(builder);

                    // The suspended process is terminated so the program does not go on running
                    // without the requested affinity.
                    NativeMethods.TerminateProcess(processInfo.hProcess, 0);
                    return false;
                }
                // SetThreadIdealProcessor returns the previous ideal processor, or (DWORD)-1 on
                // failure, which is uint.MaxValue here.
                if (NativeMethods.SetThreadIdealProcessor(processInfo.hThread, (uint)idealprocessor) == uint.MaxValue)
                {
                    string builder =
                        RTX64TaskManager.Properties.Resources.ErrorSettingWindowsIdealProcessor;
                    if (displayErrors)
                        Rtx64Exception.DisplayException(builder);
                    else
                        Logging.Log.Instance.Write(builder);
                    NativeMethods.TerminateProcess(processInfo.hProcess, 0);
                    return false;
                }
                // ResumeThread also signals failure with (DWORD)-1. On success the primary thread
                // starts running with the settings applied above.
                if (NativeMethods.ResumeThread(processInfo.hThread) == uint.MaxValue)
                {
                    string builder =
                        RTX64TaskManager.Properties.Resources.ErrorResumingThread;
                    if (displayErrors)
                        Rtx64Exception.DisplayException(builder);
                    else
                        Logging.Log.Instance.Write(builder);
                    NativeMethods.TerminateProcess(processInfo.hProcess, 0);
                    return true;
                }
                return true;
            }
        }

        /// <summary>
        /// Launches Rtss Program
        /// </summary>
        public static bool LaunchRtssProgram(string fileName, UInt64 affinity, int idealprocessor, uint memCommitSize, uint memExpandSize, 
                                             string parameters,
                                             bool bAllocStartupType)
        {
            using (new Logging.Trace(fileName, affinity, idealprocessor, memCommitSize, memExpandSize, parameters))
            {
                try
                {
                    // Refuses to start a second TCP/IP stack image while the stack is already
                    // running. Any error during this check is ignored, and the launch proceeds.
                    using (var rtxt = new Network().TCPIPStack)
                    {
                        // The file name check ignores case and looks only at the ending, so any
                        // path ending in rttcpip.rtss matches.
                        if (rtxt.Started && fileName.ToLower().EndsWith("rttcpip.rtss"))
                        {
                            Rtx64Exception.DisplayException("The RTX64 TCP/IP stack is already running.");
                            return false;
                        }
                    }
                }catch(Exception)
                {
                    //ignored
                }

                if (affinity == 0)
                {
                    Rtx64Exception.DisplayException(RTX64TaskManager.Properties.Resources.InvalidAffinityMask);
                    return false;
                }

                ulong idealMask = 0x1UL << idealprocessor;
                if ((idealMask & affinity) != idealMask)
                {
                    Rtx64Exception.DisplayException(RTX64TaskManager.Properties.Resources.InvalidIdealProcessor);
                    return false;
                }

                // The combined length of file name and parameters is capped at MAX_PATH, 260
                // characters. For example, a 200-character path with 70 characters of parameters
                // is rejected.
                if (fileName.Length + parameters.Length > MAX_PATH)
                {
                    Rtx64Exception.DisplayException(RTX64TaskManager.Properties.Resources.PathTooLong);
                    return false;
                }

                try
                {
                    // RTProcess.Start takes its settings as a keyed dictionary. The ideal
                    // processor is cast to uint, and bAllocStartupType supplies the flag for
                    // allocating the external MSpace at startup.
                    RTProcess.Start(
                        new Dictionary<RTProcess.StartParameters, object>
                        {
                            {RTProcess.StartParameters.FileName, fileName},
                            {RTProcess.StartParameters.Arguments, parameters},
                            {RTProcess.StartParameters.IdealProcessor, (uint)idealprocessor},
                            {RTProcess.StartParameters.ProcessAffinityMask, affinity},
                            {RTProcess.StartParameters.ExternalMSpaceInitialSize, memCommitSize},
                            {RTProcess.StartParameters.ExternalMSpaceExpandSize, memExpandSize},
                            {RTProcess.StartParameters.AllocateExtMSpaceAtStartup, bAllocStartupType},
                        });
                }
                catch (Exception e)
                {
                    // Error code 1114 gets a message pointing to group membership; any other
                    // failure shows the extended exception text.
                    if (e is RTX64Win32Exception win32Exception && win32Exception.ErrorCode == 1114)
                    {
                        Rtx64Exception.DisplayException(string.Format(RTX64TaskManager.Properties.Resources.ErrorLaunchingRTSSProcess, fileName, "Please check your RTX64 group membership."));
                    }
                    else
                    {
                        Rtx64Exception.DisplayException(string.Format(RTX64TaskManager.Properties.Resources.ErrorLaunchingRTSSProcess, fileName, Rtx64Exception.GetExtendedExceptionMessage(e)));
                    }
                    return false;
                }

                return true;
            }
        }
    }
}
