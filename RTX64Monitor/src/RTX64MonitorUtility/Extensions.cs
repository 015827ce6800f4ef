/*
 * Keeps a shared static table of which commands are currently running and provides small WPF
 * helpers. SetIsRunning records a command's running flag, queues an "UpdateUserInterface" call on
 * the current main window and page through its dispatcher, and then asks WPF to requery command
 * states. IsRunning reads the same table, and ClearRoutedCommands empties it. The reflection
 * helpers set a property or call a method by name and silently skip any member that is not found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RTX64MonitorUtility
{
    public static class Extensions
    {
        #region Fields

        /// <summary>
        /// Running flag per command instance; commands that were never recorded read as false.
        /// </summary>
        private readonly static Dictionary<ICommand, bool> CommandDict = new Dictionary<ICommand, bool>();

        #endregion

        #region Methods

        public static void ClearRoutedCommands()
        {
            CommandDict.Clear();
        }

        public static void InvalidateRoutedCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        internal static void SetRightJustified(this TextBox element)
        {
            // Calls LineRight once for each character, so it scrolls one step right per character;
            // empty text does nothing.
            for(int i=0; i< element.Text.Length; ++i)
            {
                element.LineRight();
            }
        }

        internal static void SafeSetProperty(this object element, string propertyName, object value)
        {
            // GetSetMethod(true) also finds non-public setters; a missing property or a read-only
            // one makes the call a no-op.
            var prop = element.GetType().GetProperty(propertyName)?.GetSetMethod(true);
            if(prop == null)
            {
                return;
            }

            prop.Invoke(element, new object[] { value });
        }

        internal static bool IsRunning(this ICommand command)
        {
            CommandDict.TryGetValue(command, out bool value);
            return value;
        }

        internal static void ExecuteMethod(this object obj, string methodName)
        {
            // GetMethod only finds public methods; invoking with null arguments requires the
            // method to take no parameters.
            obj.GetType().GetMethod(methodName)?.Invoke(obj, null);
        }

        internal static void SetIsRunning(this ICommand command, bool value, object param = null)
        {
            if (CommandDict.ContainsKey(command))
            {
                CommandDict.TryGetValue(command, out bool oldvalue);
                // The value is replaced only when it changed; an unchanged flag leaves the entry
                // as it is.
                if (value != oldvalue)
                {
                    CommandDict.Remove(command);
                    CommandDict.Add(command, value);
                }
            }
            else
            {
                CommandDict.Add(command, value);
            }

            // BeginInvoke queues the refresh on the window's dispatcher without waiting, so the
            // caller returns before the UI updates.
            System.Threading.Tasks.Task.Run(() => 
            {
                MainWindow.currentWindow.Dispatcher.BeginInvoke(new Action(() =>
                { MainWindow.currentWindow.ExecuteMethod("UpdateUserInterface");
                  MainWindow.CurrentPage.ExecuteMethod("UpdateUserInterface");
                }));
            });

            // Makes WPF re-evaluate CanExecute so that bound controls reflect the new running
            // state.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Calls are removed from non-DEBUG builds; the stamp has the form "[date HH:mm:ss.mmm]",
        /// with the date padded to ten characters.
        /// </summary>
        [Conditional("DEBUG")]
        private static void PrintTimeStamp(ICommand command, object param, bool enter)
        {
            DateTime now = DateTime.Now;
            string timeStamp = string.Format("[{0} {1:HH:mm:ss}.{2:D3}]", now.ToShortDateString().PadRight(10), now, now.Millisecond);
            string message = param?.ToString();
        }
        #endregion
    }
}
