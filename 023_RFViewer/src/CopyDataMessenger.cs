/*
 * Sends a struct to another process's main window with WM_COPYDATA and lets a WPF window receive
 * such structs. The sender copies the struct into unmanaged memory, points a COPYDATASTRUCT at it
 * and sends it synchronously with SendMessage. The receiver's hook unpacks the same struct type
 * and passes it to a handler, whose int return becomes the sender's result. Both sides must use
 * the same T with the same layout. HookReceivedMessages needs a window that already has an
 * HwndSource, since PresentationSource.FromVisual returns null until the window has a Win32
 * handle.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace RFViewer
{
    public static class CopyDataMessenger
    {
        /// <summary>
        /// The system copies the COPYDATASTRUCT and the block it points to into the receiving
        /// process, so a pointer into the sender's memory can be read there.
        /// </summary>
        private const uint WM_COPYDATA = 0x4A;

        // ReSharper disable once SuggestBaseTypeForParameter
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint uiMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sequential layout keeps the fields in declared order for the native side.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct COPYDATASTRUCT
        {
            public uint dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Reads the COPYDATASTRUCT at lParam, then marshals T from its lpData. cbData and dwData
        /// are not consulted, so T must match what the sender packed.
        /// </summary>
        private static T ConstituteMessage<T>(IntPtr lParam)
        {
            var lpData = ((COPYDATASTRUCT) Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT))).lpData;
            return (T)Marshal.PtrToStructure(lpData, typeof(T));
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Hook is just a constituted from function pointer so lifetime is governed by WPF.")]
        public static void HookReceivedMessages<T>(Window window, Func<T, int> handler)
        {
            var source = (HwndSource)PresentationSource.FromVisual(window);
            if (source == null)
            {
                throw new InvalidOperationException("Unable to configure interprocess communication.");
            }
            // Hook is a local function that closes over handler. Every message to the window
            // passes through it, and all messages other than WM_COPYDATA return zero with handled
            // left false.
            source.AddHook(Hook);

            IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                switch (msg)
                {
                    case (int) WM_COPYDATA:
                        // The handler's integer becomes the SendMessage result seen by the sender;
                        // handled is set, so the message does not continue to the window
                        // procedure.
                        var ret = handler(ConstituteMessage<T>(lParam));
                        handled = true;
                        return (IntPtr) ret;
                    default: return IntPtr.Zero;
                }
            }
        }

        public static int SendStruct<T>(int targetProcessId, T data, IntPtr responseWindow = new IntPtr(), uint dwData = 0) where T : struct
        {
            // The Process object is disposed after the send. GetProcessById throws if no process
            // with that id is running.
            using (var proc = Process.GetProcessById(targetProcessId))
            {
                return SendStruct(proc, data, responseWindow, dwData);
            }
        }

        public static int SendStruct<T>(Process targetProcess, T data, IntPtr responseWindow = new IntPtr(), uint dwData = 0) where T : struct
        {
            // cbData and the payload buffer both use Marshal.SizeOf(data); a struct of two ints
            // gives 8 bytes.
            var m = new COPYDATASTRUCT {dwData = dwData, cbData = Marshal.SizeOf(data)};
            
            var l = Marshal.AllocCoTaskMem(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, l, false);
            m.lpData = l;

            // The second buffer holds the COPYDATASTRUCT itself and is passed as lParam.
            var p = Marshal.AllocCoTaskMem(Marshal.SizeOf(m));
            Marshal.StructureToPtr(m, p, false);

            // SendMessage blocks until the target's window procedure returns, so the receiver has
            // finished reading both buffers before they are freed below. responseWindow travels as
            // wParam.
            var r = (int) SendMessage(targetProcess.MainWindowHandle, WM_COPYDATA, responseWindow, p);

            Marshal.FreeCoTaskMem(p);
            Marshal.FreeCoTaskMem(l);

            return r;
        }
    }
}
