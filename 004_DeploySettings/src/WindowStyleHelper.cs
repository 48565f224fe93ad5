/*
 * Removes the icon from a WPF window's title bar through user32 calls on its native handle;
 * SystemWindowOnSourceInitialized_RemoveIcon adapts RemoveIcon to the SourceInitialized event,
 * when that handle first exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace DeploySettings
{
    public static class WindowStyleHelper
    {
        const int GWL_EXSTYLE = -20;
        const int WS_EX_DLGMODALFRAME = 0x0001;
        const int SWP_NOSIZE = 0x0001;
        const int SWP_NOMOVE = 0x0002;
        const int SWP_NOZORDER = 0x0004;
        const int SWP_FRAMECHANGED = 0x0020;
        const UInt32 WM_SETICON = 0x0080;

        [DllImport("user32.dll")]
        extern static int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        extern static int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        extern static bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        extern static IntPtr SendMessage(IntPtr hwnd, UInt32 msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Must run after the native window is created, otherwise the handle is zero.
        /// </summary>
        public static void RemoveIcon(Window window)
        {
            // Get the Window's handle
            IntPtr hwnd = new WindowInteropHelper(window).Handle;

            // Change the extended window style to not show a window icon
            int extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            // Adds the dialog-modal-frame extended style while keeping the existing ones, since it
            // is OR-ed onto the value just read.
            SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);

            // Update the window's non-client area to reflect the changes
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }

        /// <summary>
        /// Expects the sender to be a Window; the handle is valid here because SourceInitialized
        /// fires after it is created.
        /// </summary>
        public static void SystemWindowOnSourceInitialized_RemoveIcon(object sender, EventArgs eventArgs)
        {
            RemoveIcon((Window)sender);
        }
    }
}
