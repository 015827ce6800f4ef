// Stands in for the tray-icon control of Hardcodet.Wpf.TaskbarNotification (a WPF control library, not served
// here): a plain element carrying what its callers set (the tooltip text, the double-click command and, through
// FrameworkElement, the context menu and data context) and Dispose.
using System;
using System.Windows;
using System.Windows.Input;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
            nameof(ToolTipText), typeof(string), typeof(TaskbarIcon), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register(
            nameof(DoubleClickCommand), typeof(ICommand), typeof(TaskbarIcon), new FrameworkPropertyMetadata(null));

        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }

        public ICommand DoubleClickCommand
        {
            get => (ICommand)GetValue(DoubleClickCommandProperty);
            set => SetValue(DoubleClickCommandProperty, value);
        }

        /// <summary>Takes the icon out of the tray; this plain element shows none, so there is nothing to free.</summary>
        public void Dispose()
        {
        }
    }
}
