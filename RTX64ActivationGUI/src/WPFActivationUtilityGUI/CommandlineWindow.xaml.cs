/*
 * Declares a void callback that takes three strings and an integer exit code.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFActivationUtilityGUI
{
    public delegate void CommandlineCompletion(string args, string cmdMessage, string message, int exitCode);
}
