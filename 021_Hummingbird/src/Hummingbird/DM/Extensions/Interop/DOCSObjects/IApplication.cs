using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    /// <summary>
    /// 
    /// API Description -> IF_API_APPLICATION
    /// IF_USAGE_Extension - Error
    /// Main interface for the Application object.
    /// </summary>
    [Guid("1CF0DE76-8CAE-11D1-82A2-0060083F9B01")]
    [ComVisible(true)]
    [ComImport]
    public interface IApplication : IOMErrInfo
    {
        /// <summary>
        /// Retrieve the active library object.
        /// </summary>
        [DispId(4)]
        ILibrary CurrentLibrary { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAsAttribute(UnmanagedType.Interface)] get; }
        /// <summary>
        /// This method sets or retrieves the active Document Security Token (DST)
        /// associated with an application. Having set a DST using SetDST, it can be
        /// used together with the GetCurrentDocument enumeration to retrieve a
        /// different set of documents to that displayed in the windows.
        /// 
        /// In addition to Application.CloseDoc(), Application.GetCurrentDocument() and Application.GetSelectedDocument(), any newly opened windows will use the supplied DST.  This allows the API builder to open different folders simultaneously with their own DST.  Close the desired AppWindow to free it up to be reused with a different DST.
        /// </summary>
        /// <param name="pVal">
        ///  [out, retval] Active Document Security Token (DST) (BSTR*)
        /// </param>
        [DispId(6)]
        string DST { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [return: MarshalAsAttribute(UnmanagedType.BStr)] get;}
    }
}
