using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    /// <summary>
    /// COM interface declaration; the GUID and IUnknown layout must match the
    /// host's registered interface, or the cast from the host object fails at runtime.
    /// </summary>
    [Guid("36954E50-D81E-11D1-8B2B-00609775D351")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IOMEventHandler
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Init([In][MarshalAs(UnmanagedType.Interface)] IApplication pApp);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Terminate([In][MarshalAs(UnmanagedType.Interface)] IApplication pApp);
    }
}
