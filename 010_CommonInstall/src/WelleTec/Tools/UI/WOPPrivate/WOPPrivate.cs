/*
 * Interop declarations for the native directory object picker dialog and the OLE data object
 * through which it returns its choice. The caller fills DSOP_SCOPE_INIT_INFO entries (each
 * carrying DSOP_FILTER_FLAGS), points DSOP_INIT_INFO at them and passes that to
 * IWindowsObjectPicker.Initialize. InvokeDialog then yields an IDataObject. Reading that object
 * with a FORMATETC fills a STGMEDIUM whose memory carries a DS_SELECTION_LIST.
 */
using System;

using System.Runtime.InteropServices; // runtime COM interface and C to .NET type mappings


namespace WelleTec.Tools.UI.WOPPrivate
{
    /// <summary>
    /// Embedded by value in DSOP_SCOPE_INIT_INFO. Sequential layout means field order must match
    /// the native structure exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
    internal struct DSOP_FILTER_FLAGS 
    {
        public DSOP_UPLEVEL_FILTER_FLAGS Uplevel;
        public uint flDownlevel;
    }


    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
    internal struct DSOP_INIT_INFO
    {
        /// <summary>
        /// Must hold the marshaled size of this struct before Initialize is called.
        /// </summary>
        public uint cbSize;
        [MarshalAs(UnmanagedType.LPWStr)] 
        public string pwzTargetComputer;
        /// <summary>
        /// Counts the scope entries stored in unmanaged memory at aDsScopeInfos. That pointer is a
        /// raw IntPtr, so the caller allocates and frees that block.
        /// </summary>
        public uint cDsScopeInfos;
        public IntPtr aDsScopeInfos;
        public uint flOptions;
        public uint cAttributesToFetch;	
        public IntPtr apwzAttributeNames;
    }


    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
    internal struct DSOP_SCOPE_INIT_INFO 
    {
        public uint cbSize;
        public uint flType;
        public uint flScope;
        [MarshalAs(UnmanagedType.Struct)] 
        public DSOP_FILTER_FLAGS FilterFlags;
        [MarshalAs(UnmanagedType.LPWStr)] 
        public string pwzDcName;
        [MarshalAs(UnmanagedType.LPWStr)] 
        public string pwzADsPath;
        /// <summary>
        /// Receives a per-scope result code written by the native side during initialization.
        /// </summary>
        public uint hr;
    }


    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
    internal struct DSOP_UPLEVEL_FILTER_FLAGS 
    {
        public uint flBothModes;
        public uint flMixedModeOnly;
        public uint flNativeModeOnly;
    }


    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
    internal struct DS_SELECTION 
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzADsPath;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzClass;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwzUPN;
        public IntPtr  pvarFetchedAttributes; 
        public uint flScopeType;
    }


    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
    internal struct DS_SELECTION_LIST 
    {
        public uint cItems;
        public uint cFetchedAttributes;
        public DS_SELECTION[] aDsSelection;
    }


    /// <summary>
    /// Values are passed in FORMATETC.dwAspect.
    /// </summary>
    internal enum DVASPECT
    {
        DVASPECT_CONTENT	= 1,
        DVASPECT_THUMBNAIL	= 2,
        DVASPECT_ICON	= 4,
        DVASPECT_DOCPRINT	= 8
    }


    /// <summary>
    /// Has no StructLayout attribute, but C# structs default to sequential layout, which keeps the
    /// native field order.
    /// </summary>
    internal struct FORMATETC
    {
        public ushort cfFormat;
        public IntPtr ptd;          // DVTARGETDEVICE
        public uint dwAspect;
        public int lindex;
        public uint tymed;
    }


    /// <summary>
    /// COM calls go by vtable slot, so methods must stay in this exact order; reordering or
    /// removing one would invoke the wrong native function.
    /// </summary>
    [ComImport, Guid("0000010e-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDataObject 
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must test it.
        /// GetDataHere lacks PreserveSig, so it throws on a failure code.
        /// </summary>
        [PreserveSig]
        int GetData(ref FORMATETC pFormatEtc, ref STGMEDIUM medium);
        void GetDataHere(ref FORMATETC pFormatEtc, ref STGMEDIUM medium);
        [PreserveSig]
        int QueryGetData(IntPtr /*ref FORMATETC*/ formatEtc);
        [PreserveSig]
        int GetCanonicalFormatEtc(IntPtr /*ref FORMATETC*/ formatEtcIn, IntPtr /*ref FORMATETC*/ formatEtcOut);	// [out]
        [PreserveSig]
        int SetData(IntPtr /*ref FORMATETC*/ formatEtc, IntPtr /*ref STGMEDIUM*/ medium, int release); // BOOL
        [PreserveSig]
        int EnumFormatEtc(uint direction, IntPtr /*[out, MarshalAs(UnmanagedType.Interface)] out IEnumFORMATETC*/ enumFormatEtc);
        [PreserveSig]
        int DAdvise(IntPtr /*ref FORMATETC*/ formatEtc, uint advf, IntPtr /*[MarshalAs(UnmanagedType.Interface)] IAdviseSink*/ adviseSink, ref uint connection);
        [PreserveSig]
        int DUnadvise(uint connection);
        [PreserveSig]
        int EnumDAdvise(IntPtr enumAdvise /*[MarshalAs(UnmanagedType.Interface)] out IEnumSTATDATA*/ );
    }


    [ComImport, Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IWindowsObjectPicker
    {
        void Initialize(ref DSOP_INIT_INFO pInitInfo);
        void InvokeDialog(IntPtr HWND, out IDataObject lpDataObject); 
    }


    internal struct STGMEDIUM
    {
        [MarshalAs(UnmanagedType.U4)]
        public uint tymed;
        /// <summary>
        /// When tymed is TYMED_HGLOBAL, this handle holds the data. pUnkForRelease governs how that
        /// medium is released.
        /// </summary>
        public IntPtr hGlobal;
        [MarshalAs(UnmanagedType.IUnknown)] 
        public object pUnkForRelease;
    }


    /// <summary>
    /// Values are bit flags, so several can be ORed into FORMATETC.tymed to accept more than one
    /// medium.
    /// </summary>
    internal enum TYMED
    {
        TYMED_HGLOBAL	= 1,
        TYMED_FILE		= 2,
        TYMED_ISTREAM	= 4,
        TYMED_ISTORAGE	= 8,
        TYMED_GDI		= 16,
        TYMED_MFPICT	= 32,
        TYMED_ENHMF		= 64,
        TYMED_NULL		= 0
    }


}
