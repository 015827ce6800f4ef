/*
 * Static WPF helpers for the control panel. A shared table records a running flag per command:
 * SetIsRunning writes it, then asks WPF to re-query every command and, by reflection, calls
 * EnableDisableControls on the current page, so CanExecute handlers can read IsRunning. The other
 * helpers clone objects through XAML, detach a child from its container, find a monitor-event
 * checkbox in a tree, run actions on the UI thread and search the visual tree by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using static System.String;

namespace Rtx64ControlPanel
{
    public static class Extensions
    {
        /// <summary>
        /// Keyed by command instance and shared by every page until ClearRoutedCommands empties it.
        /// </summary>
        private static readonly Dictionary<ICommand, bool> CommandDict = new Dictionary<ICommand, bool>();

        public static void ClearRoutedCommands()
        {
            CommandDict.Clear();
        }

        public static void InvalidateRoutedCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        internal static bool IsRunning(this ICommand command)
        {
            // A command never recorded leaves value at false, so it reads as not running.
            CommandDict.TryGetValue(command, out var value);
            return value;
        }

        internal static void SetHelpTopic(this Page page, string topic)
        {
            MainWindow.This.HelpButton.CommandParameter = topic;
        }

        internal static void SetCurrentPage(this Page page)
        {
            RoutedCommands.CurrentPage = page;
        }

        internal static void SetPropertyValue(this object obj, string propertyName, object value)
        {
            // A null object or a missing public property name does nothing.
            obj?.GetType().GetProperty(propertyName)?.SetValue(obj, value);
        }

        internal static void ExecuteMethod(this object obj, string methodName)
        {
            obj?.GetType().GetMethod(methodName)?.Invoke(obj, null);
        }

        /// <summary>
        /// Writes the object to XAML in memory and parses it back into a new object graph, so only
        /// state that XamlWriter can write carries over.
        /// </summary>
        public static object XamlClone(this object original)
        {
            if (original == null) return null;

            using (var stream = new MemoryStream())
            {
                XamlWriter.Save(original, stream);
                // Saving leaves the stream at its end, so it must be rewound before the reader can
                // parse from the start.
                stream.Seek(0, SeekOrigin.Begin);
                return XamlReader.Load(stream);
            }
        }

        internal static void SetCanExecute(this CanExecuteRoutedEventArgs commandCanExecute, bool value)
        {
            commandCanExecute.CanExecute = value;
        }

        /// <summary>
        /// Decorator and content hosts are cleared only when the given element is their current
        /// content; any other parent type is left unchanged.
        /// </summary>
        internal static void RemoveChild(this DependencyObject parent, UIElement child)
        {
            if (parent is Grid grid)
            {
                grid.Children.Remove(child);
            }
            else if (parent is Panel panel)
            {
                panel.Children.Remove(child);
            }
            else if (parent is Decorator decorator)
            {
                if (Equals(decorator.Child, child))
                {
                    decorator.Child = null;
                }
            }
            else if (parent is ContentPresenter presenter)
            {
                if (Equals(presenter.Content, child))
                {
                    presenter.Content = null;
                }
            }
            else if (parent is ContentControl control)
            {
                if (Equals(control.Content, child))
                {
                    control.Content = null;
                }
            }
        }

        /// <summary>
        /// A missing command is added; a changed value replaces the stored one. Even when nothing
        /// changes, the requery and page refresh still run.
        /// </summary>
        internal static void SetIsRunning(this ICommand command, bool value, object param = null, [CallerMemberName] string name = null)
        {
            if (CommandDict.ContainsKey(command))
            {
                CommandDict.TryGetValue(command, out var oldValue);

                if (value != oldValue)
                {
                    CommandDict.Remove(command);
                    CommandDict.Add(command, value);
                }
            }
            else
            {
                CommandDict.Add(command, value);
            }

            InvalidateRoutedCommands();
            // The page method is looked up by name, so a page without a public method named
            // EnableDisableControls is simply skipped.
            RoutedCommands.CurrentPage?.ExecuteMethod("EnableDisableControls");
        }

        internal static CheckBox Find(this TreeView tree, RennoLix.RTX64.Monitor.MF_EVENT_KIND evt)
        {
            // The tree's first item is taken as the root; its items are groups, and their items
            // are checkboxes tagged with TreeViewData.
            if (!(tree.Items[0] is TreeViewItem controller)) return null;

            // Flattens all groups into one checkbox sequence and returns the first one whose tag's
            // event kind equals evt, or null if none matches.
            return controller.Items.Cast<MonitorSettings.SortableTreeViewItem>()
                .SelectMany(item => item.Items.Cast<MonitorSettings.SortableCheckBox>(),
                    (item, subcheckbox) => new
                    {
                        item,
                        subcheckbox
                    })
                .Select(a => new
                {
                    data = a.subcheckbox?.Tag as MonitorSettings.TreeViewData,
                    a.subcheckbox
                })
                .Where(a => a.data?.MonitorEventKind == evt)
                .Select(a => a.subcheckbox)
                .FirstOrDefault();
        }

        internal static void Execute(this UIElement element, Action action)
        {
            if (action != null)
            {
                // On the UI thread the action runs at once; from any other thread it is queued and
                // this returns before it has run.
                if (element.Dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    element.Dispatcher.InvokeAsync(action);
                }
            }
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this and the two helpers below are removed
        /// from builds that do not define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private static void PrintCanExecuteEventArgs(this ICommand command, bool value)
        {
            var time = DateTime.Now;
            Format("[{0} {1:HH:mm:ss}.{2:D3}]", time.ToShortDateString().PadRight(10), time, time.Millisecond);
        }

        [Conditional("DEBUG")]
        private static void PrintTimeStamp(ICommand command, object param, bool enter, string name = "")
        {
            _ = param?.ToString();
        }

        [Conditional("DEBUG")]
        internal static void Log(string message)
        {
            var time = DateTime.Now;
            Format("[{0} {1:HH:mm:ss}.{2:D3}]", time.ToShortDateString().PadRight(10), time, time.Millisecond);
        }

        public static object FindChild(this DependencyObject parent, string childName)
        {
            // A null parent or empty name yields null without walking the tree.
            if (parent == null || IsNullOrEmpty(childName))
            {
                return null;
            }

            var count = VisualTreeHelper.GetChildrenCount(parent);

            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var controlName = (child as FrameworkElement)?.Name;
                // The search is depth-first and ignores case, and the first match in visit order
                // wins. For example, "okbutton" matches an element named "OkButton" that comes
                // before any sibling's descendants.
                var found = Compare(controlName, childName, StringComparison.CurrentCultureIgnoreCase) == 0 ? child : FindChild(child, childName);

                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
