using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    /// <summary>
    /// 
    /// API Description -> IF_API_BCENUMVERBS
    /// IF_USAGE_Extension
    /// BC Enumerate Verbs - This interface represents a collection of IBCVerb objects.
    /// </summary>
    [Guid("560CC8F1-B1A4-11D1-8AF5-00609775D351")]
    [ComVisible(true)]
    [ComImport]
    public interface IBCEnumVerbs : IEnumerable
    {
        /// <summary>
        /// Return the specific item in the collection, given its index. The first element in the collection has index 1.
        /// </summary>
        /// <param name="vIndex">
        ///  [in] The index of the verb to retrieve.
        /// </param>
        /// <param name="pVal">
        ///  [out,retval] The verb at the supplied index. (IBCVerb**)
        /// </param>
        [DispId(0)]
        IBCVerb this[[In, MarshalAs(UnmanagedType.Struct)] object vIndex] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAsAttribute(UnmanagedType.Interface)] get;}
        /// <summary>
        /// Retrieve the collection count.
        /// </summary>
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
    }
}
