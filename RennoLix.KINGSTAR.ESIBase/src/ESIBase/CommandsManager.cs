/*
 * Records, in a lock-guarded static set, which routed commands are marked running; one method sets
 * or clears the mark and the other tests it.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace ESIBase
{
    /// <summary>
    /// Remembers which routed commands are running, so a command is not started twice.
    /// </summary>
    public static class CommandsManager
    {
        private static readonly HashSet<RoutedCommand> RunningCommands = new HashSet<RoutedCommand>();

        public static bool IsRoutedCommandRunning(RoutedCommand command)
        {
            lock (RunningCommands)
                return RunningCommands.Contains(command);
        }

        public static void SetRoutedCommandIsRunning(RoutedCommand command, bool isRunning)
        {
            lock (RunningCommands)
            {
                // Marks are not counted: a second true changes nothing, and one false clears the
                // mark.
                if (isRunning)
                    RunningCommands.Add(command);
                else
                    RunningCommands.Remove(command);
            }
        }
    }
}
