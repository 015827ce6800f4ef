using System.Diagnostics;
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
    public class KDebugger
    {
        /// <summary>
        /// Please set value to true while using unit test.
        /// </summary>
        public static bool IsUnitTesting = false; //unit test also bind to .vshost, so it can not be used to debugger or not

        /// <summary>
        /// Throws only when a debugger is attached or IsUnitTesting is set. Otherwise it returns
        /// and execution continues.
        /// </summary>
        public static void ThrowExceptionIfDebugOrUnitTest()
        {
            if (Debugger.IsAttached || IsUnitTesting)
            {
                throw new System.Exception();
            }
        }

        /// <summary>
        /// Shows the message only under the same condition. Otherwise it does nothing.
        /// </summary>
        public static void ShowErrorIfDebugOrUnitTest(string error)
        {
            if (Debugger.IsAttached || IsUnitTesting)
            {
                MessageBox.Show(error);
            }
        }
    }
}
