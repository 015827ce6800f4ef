// Stands in for the tray-icon control of Hardcodet.Wpf.TaskbarNotification (a WPF control library, not served
// here): the members its callers use (the tooltip text, the double-click command, the context menu and data
// context through FrameworkElement, Dispose), shown in the notification area with Windows Forms' NotifyIcon.
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>The longest tooltip Windows Forms' NotifyIcon takes.</summary>
        private const int MaxToolTipLength = 63;

        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
            nameof(ToolTipText), typeof(string), typeof(TaskbarIcon),
            new FrameworkPropertyMetadata(string.Empty, (d, e) => ((TaskbarIcon)d).showToolTipText((string)e.NewValue)));

        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register(
            nameof(DoubleClickCommand), typeof(ICommand), typeof(TaskbarIcon), new FrameworkPropertyMetadata(null));

        private readonly Forms.NotifyIcon _notifyIcon;

        /// <summary>Shows the program's own icon in the notification area until Dispose.</summary>
        public TaskbarIcon()
        {
            _notifyIcon = new Forms.NotifyIcon
            {
                Icon = Icon.ExtractAssociatedIcon((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location),
            };
            _notifyIcon.MouseDoubleClick += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Left && DoubleClickCommand?.CanExecute(null) == true)
                    DoubleClickCommand.Execute(null);
            };
            _notifyIcon.MouseUp += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Right)
                    showContextMenu();
            };
            _notifyIcon.Visible = true;
        }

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

        private void showToolTipText(string text)
        {
            text = text ?? string.Empty;
            _notifyIcon.Text = text.Length > MaxToolTipLength ? text.Substring(0, MaxToolTipLength) : text;
        }

        /// <summary>
        /// Opens the context menu at the cursor, with the icon's data context unless the menu has its own, and
        /// brings it to the foreground so that a click elsewhere closes it.
        /// </summary>
        private void showContextMenu()
        {
            var menu = ContextMenu;
            if (menu == null)
                return;
            if (menu.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue)
                menu.DataContext = DataContext;
            var cursor = Forms.Control.MousePosition;
            menu.Placement = PlacementMode.AbsolutePoint;
            menu.HorizontalOffset = cursor.X;
            menu.VerticalOffset = cursor.Y;
            menu.IsOpen = true;
            if (PresentationSource.FromVisual(menu) is HwndSource source)
                SetForegroundWindow(source.Handle);
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>Takes the icon out of the notification area.</summary>
        public void Dispose()
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
