using System;

namespace RTX64TaskManager
{
    public partial class App
    {
        /// <summary>The task manager's command-line mode without its window: ends the process with its exit code.</summary>
        public static void Main() => ProcessCommandLine(Environment.GetCommandLineArgs());
    }

    /// <summary>Rtx64Exception without its message box: the message goes to standard error.</summary>
    internal static class Rtx64Exception
    {
        public static void AttachUnhandledExceptions()
        {
        }

        public static void DisplayException(string message) => Console.Error.WriteLine(message);

        public static string GetExtendedExceptionMessage(Exception exception) => exception.ToString();
    }
}
