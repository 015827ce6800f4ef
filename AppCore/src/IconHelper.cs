/*
 * Takes the icon off a WPF window's title bar through user32 calls on its native handle. It adds
 * the dialog-modal-frame extended style, clears the small and big icons with WM_SETICON, then
 * forces Windows to redraw the frame. The handle is zero until the window's source exists, so the
 * steps need that to have happened first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Removes a window's icon from its title bar and system menu.
    /// </summary>
    public static class IconHelper
    {
        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read and write the extended style
        /// rather than the normal style.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const uint SWP_NOSIZE = 0x0001, SWP_NOMOVE = 0x0002, SWP_NOZORDER = 0x0004, SWP_FRAMECHANGED = 0x0020;
        private const uint WM_SETICON = 0x0080;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Call once the window has its handle (OnSourceInitialized).
        /// </summary>
        public static void RemoveIcon(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            // OR-ing keeps every existing extended style bit and only adds the modal dialog frame.
            SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_DLGMODALFRAME);
            // Small and big icons.
            SendMessage(hwnd, WM_SETICON, new IntPtr(0), IntPtr.Zero);
            // A zero lParam leaves the window with no icon of that size.
            SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
            // A style set with SetWindowLong shows only after SWP_FRAMECHANGED. The other flags
            // keep the position, size and z-order, so the zero arguments are ignored.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }
    }
}
