/*
 * Turns Windows error codes into one-line messages for a command-line tool that stops RTSS
 * applications or unregisters RTDLLs. GetLastWinError reads the thread's last Win32 error as a
 * WIN_ERROR. The Int32 overload of TransCodeToMsg casts its argument and passes it to the
 * WIN_ERROR overload, which picks a message by code and by the dll flag. Codes without their own
 * case fall through to a generic message that shows the raw number in both decimal and
 * hexadecimal.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RennoLix.RTX64
{
    public static class ERROR
    {
        /// <summary>
        /// Marshal.GetLastWin32Error returns the error saved by the most recent P/Invoke call on
        /// this thread that was declared with SetLastError = true. Call it straight after that
        /// call, because later interop calls can overwrite the value.
        /// </summary>
        public static WIN_ERROR GetLastWinError()
        {
            return (WIN_ERROR)Marshal.GetLastWin32Error();
        }

        /// <summary>
        /// Convert the ERROR_CODE into a useful message.
        /// </summary>
        public static string TransCodeToMsg(Int32 error, Boolean dll)
        {
            // Casting to an enum keeps the numeric value even when no WIN_ERROR member matches it,
            // so an unknown code still reaches the default branch below rather than failing.
            return (TransCodeToMsg((WIN_ERROR)error, dll));
        }


        /// <summary>
        /// Convert the ERROR_CODE into a useful message.
        /// </summary>
        public static String TransCodeToMsg(WIN_ERROR error, Boolean dll)
        {
            // Every branch of the switch appends exactly one message, so the returned string
            // always holds a single, non-empty sentence.
            var Error1 = new StringBuilder();
            // When dll is true, the wording is about unregistering an RTDLL. When it is false, the
            // wording is about stopping an RTSS application. Access-denied and invalid-parameter
            // give the same text either way, because they describe how the tool was run rather
            // than the target.
            switch (error)
            {
                case WIN_ERROR.ERROR_SERVICE_NOT_ACTIVE:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to unregister the RTDLL provided.  The RTDLL was not found.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to stop the RTSS application provided.  The process was not running.");
                        break;
                    }
                    break;
                case WIN_ERROR.ERROR_DEPENDENT_SERVICES_RUNNING:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to unregister the RTDLL provided.  The RTDLL has dependent processes.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to stop the RTSS application provided.  The process has dependent processes.");
                        break;
                    }
                    break;
                case WIN_ERROR.ERROR_ACCESS_DENIED:
                    Error1.Append("RTSSkill is not being run with the proper permissions to complete the requested task.");
                    break;
                case WIN_ERROR.ERROR_INVALID_PARAMETER:
                    Error1.Append("RTSSkill was provided an invalid parameter.  Use RTSSkill /? for commandline useage information.");
                    break;
                case WIN_ERROR.ERROR_PATH_NOT_FOUND:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to find the path to the RTDLL provided.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to find the path to the RTSS application provided.");
                        break;
                    }
                    break;
                case WIN_ERROR.ERROR_FILE_NOT_FOUND:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to find the RTDLL provided.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to find the RTSS application provided.");
                        break;
                    }
                    break;
                // Both buffer-related codes share one message, so callers cannot tell them apart
                // from the text.
                case WIN_ERROR.ERROR_BUFFER_OVERFLOW:
                case WIN_ERROR.ERROR_INSUFFICIENT_BUFFER:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to unregister the RTDLL provided.  An internal buffer overflow occured.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to stop the RTSS application provided.  An internal buffer overflow occured.");
                        break;
                    }
                    break;
                case WIN_ERROR.ERROR_BAD_CONFIGURATION:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to unregister the RTDLL provided.  Subsystem configuration data was invalid.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to stop the RTSS application provided.  Subsystem configuration data was invalid.");
                        break;
                    }
                    break;
                // This case produces the application-stop wording whatever the dll flag says.
                case WIN_ERROR.ERROR_NO_PROC_SLOTS:
                    Error1.Append("RTSSkill was unable to stop the RTSS application provided.  The process slot was unable to be stopped.");
                    break;
                // A failed lock and a busy pipe are both reported as unavailable subsystem
                // resources.
                case WIN_ERROR.ERROR_LOCK_FAILED:
                case WIN_ERROR.ERROR_PIPE_BUSY:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to unregister the RTDLL provided.  Subsystem resources were unavailable.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to stop the RTSS application provided.  Subsystem resources were unavailable.");
                        break;
                    }
                    break;
                // This case is for running short of system memory, which is reported separately
                // from the subsystem resource cases above.
                case WIN_ERROR.ERROR_NOT_ENOUGH_MEMORY:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to unregister the RTDLL provided.  System memory resources were unavailable.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to stop the RTSS application provided.  System memory resources were unavailable.");
                        break;
                    }
                    break;
                // An invalid starting code segment is reported as a possibly corrupted binary.
                case WIN_ERROR.ERROR_INVALID_STARTING_CODESEG:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to unregister the RTDLL provided.  The binary file may be corrupted.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to stop the RTSS application provided.  The binary file may be corrupted.");
                        break;
                    }
                    break;
                case WIN_ERROR.ERROR_NOT_SUPPORTED:
                    if (dll)
                    {
                        Error1.Append("RTSSkill was unable to unregister the RTDLL provided.  The functionality requested is unsupported under the current subsystem configuration.");
                    }
                    else
                    {
                        Error1.Append("RTSSkill was unable to stop the RTSS application provided.  The functionality requested is unsupported under the current subsystem configuration.");
                        break;
                    }
                    break;
                // Any code not matched above ends up here, including values that are not defined
                // WIN_ERROR members. For example, a code of 300 would read "Error: 300 (0x12c)". A
                // negative code prints its two's-complement hex form, so -1 shows as 0xffffffff.
                default:
                    if (dll)
                    {
                        // The same integer is passed twice so that {0} prints it in decimal and
                        // {1:x} prints it in lowercase hexadecimal.
                        Error1.AppendFormat("RTSSkill was unable to unregister the Rtdll provided. Error: {0} (0x{1:x}).", (int)error, (int)error);
                    }
                    else
                    {
                        Error1.AppendFormat("RTSSkill was unable to stop the RTSS application provided. Error: {0} (0x{1:x}).", (int)error, (int)error);
                        break;
                    }
                    break;
            }
            return Error1.ToString();
        }
    }
}
