/*
 * Declares an IUnknown-based COM sink whose three methods each receive the selected document
 * profiles together with a menu or command. Because calls bind by vtable slot rather than by
 * dispatch ID, the methods must keep their declared order and signatures, or the host calls the
 * wrong one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    [Guid("241ED4D0-D840-11D1-8B2B-00609775D351")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IOMDocumentMenuSink
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetMenuItems([In][MarshalAs(UnmanagedType.Interface)] IDocProfiles pProfiles, [In][MarshalAs(UnmanagedType.Interface)] ControlMenu pMenu);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SelectionChanged([In][MarshalAs(UnmanagedType.Interface)] IDocProfiles pProfiles, [In][MarshalAs(UnmanagedType.Interface)] ControlMenu pMenu);

        /// <summary>
        /// The command ID is marshaled as a BSTR, and the result is a 16-bit short.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        short ExecuteMenuItem([In][MarshalAs(UnmanagedType.Interface)] IDocProfiles pProfiles, [In][MarshalAs(UnmanagedType.BStr)] string bstrCmdID);
    }
}
