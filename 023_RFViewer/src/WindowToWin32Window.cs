/*
 * Presents a WPF Window as a WinForms IWin32Window. Handle is read on each access, so it is zero
 * until the window has a handle.
 */
using System.Windows;
using System.Windows.Interop;

namespace RFViewer
{
    internal class WindowToWin32Window : System.Windows.Forms.IWin32Window
    {
        private readonly WindowInteropHelper helper;

        public WindowToWin32Window(Window window)
        {
            helper = new WindowInteropHelper(window);
        }

        public System.IntPtr Handle { get { return helper.Handle; } }
    }
}
