/*
 * Declares a COM-imported profile interface with the default dual layout that inherits IOMErrInfo.
 * CurrentVersion returns an IVersion, which carries the file path, upload and lock operations. The
 * remaining members act on the profile itself, and several of them take a 16-bit flags value and
 * return a bool or short status.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    [Guid("1CF0DE7E-8CAE-11D1-82A2-0060083F9B01")]
    [ComImport]
    public interface IProfile : IOMErrInfo
    {
        [DispId(7)]
        IVersion CurrentVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(9)]
        Columns Columns
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        bool PrintDoc();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        void ReleaseDoc();

        /// <summary>
        /// No MarshalAs is given on the bool return, so the default COM marshaling as a
        /// VARIANT_BOOL applies.
        /// </summary>
        [DispId(28)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool Save([In] short sFlags);

        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddUserDefinedActivity([In][MarshalAs(UnmanagedType.BStr)] string bstrDescription);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        short ShowProfile([In] short sFlags);
    }
}
