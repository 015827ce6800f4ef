/*
 * Small extension helpers: a reflection check, "#x" hex formatting, window activation, hand-offs
 * to XMLFlowDocument and CommandsManager, a recent-file lookup and hex-or-decimal parsing, plus an
 * attribute that records an ordering number. Besides the two hand-offs, the helpers keep no state.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace ESIBase
{
    public static class Extensions
    {
        /// <summary>
        /// Returns true when the property has no getter (write-only) as well as for a plain getter;
        /// indexers have getter parameters and return false.
        /// </summary>
        public static bool GetterTakesNoParameters(this PropertyInfo info)
        {
            var getMethod = info.GetMethod;
            return getMethod == null || getMethod.GetParameters().Length == 0;
        }

        public static string ToHexString(this byte num)
        {
            // Prints uppercase hex with the "#x" prefix, e.g. 255 gives "#xFF".
            return $"#x{num:X}";
        }

        public static string ToHexString(this int num)
        {
            // A negative value prints its two's-complement form, e.g. -1 gives "#xFFFFFFFF".
            return $"#x{num:X}";
        }

        public static string ToHexString(this uint num)
        {
            return $"#x{num:X}";
        }

        /// <summary>
        /// Main BringToFront method impelementation as an extension method.
        /// </summary>
        /// <param name="window">Target Window.</param>
        public static void BringToFront(this Window window)
        {
            if (window.Visibility != Visibility.Visible)
            {
                window.Visibility = Visibility.Visible;
            }
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            // Setting Topmost and then clearing it lifts the window above others without leaving
            // it pinned on top.
            window.Topmost = true;
            window.Focus();
            window.Topmost = false;
            window.Focus();
        }

        public static void XMlFormatTextAsync(this FlowDocument flowDoc, string text,
                    UIElement container)
        {
            XMLFlowDocument.XMlFormatTextAsync(flowDoc, text, container);
        }
        public static bool IsAlNum(this char ch)
        {
            // Only ASCII letters and digits count, plus underscore; accented or other non-ASCII
            // letters return false.
            return (ch >= 'a' && ch <= 'z') ||
                (ch >= 'A' && ch <= 'Z') ||
                (ch >= '0' && ch <= '9') ||
                (ch == '_');
        }

        public static bool IsRunning(this RoutedCommand command)
        {
            return CommandsManager.IsRoutedCommandRunning(command);
        }

        public static void SetIsRunning(this RoutedCommand command, bool val)
        {
            CommandsManager.SetRoutedCommandIsRunning(command, val);
        }

        #region ObservableCollection<RecentFile>
        public static bool ContainsFile(this System.Collections.ObjectModel.ObservableCollection<RecentFile> files, string filename)
        {
            foreach (RecentFile file in files)
            {
                // Compares full paths as plain strings, ignoring case under the current culture,
                // so two spellings of the same path are treated as different.
                if (String.Compare(file.FullPath, filename,
                    StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region String
        public static uint ReadHexDecValue(this string text)
        {
            uint result = 0;
            switch (text)
            {
                // The property pattern does not match null, so a null string skips parsing and
                // yields 0.
                case { } t:
                    string trimmedText = t.Trim();
                    try
                    {
                        // "#x1F" parses as hex, giving 31; other text parses as decimal.
                        result = trimmedText.StartsWith(@"#x") ? Convert.ToUInt32(trimmedText.Replace(@"#x", ""), 16)
                            : Convert.ToUInt32(trimmedText);
                    }
                    catch (Exception)
                    {
                        // A negative decimal fails the unsigned parse but passes here and wraps,
                        // e.g. "-1" gives 4294967295; any other unparsable text yields 0.
                        if (int.TryParse(trimmedText, out int val))
                        {
                            result = (uint)val;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    break;
            }

            return result;
        }
        #endregion
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    sealed internal class OrderAttribute : Attribute
    {
        private int _Order;
        public int Order { get => _Order; private set => _Order = value; }

        /// <summary>
        /// With no argument, the compiler supplies the source line of the attribute's use, so
        /// members declared lower in a file get larger Order values.
        /// </summary>
        public OrderAttribute([System.Runtime.CompilerServices.CallerLineNumber] int order = 0)
        {
            this.Order = order;
        }
    }
}
