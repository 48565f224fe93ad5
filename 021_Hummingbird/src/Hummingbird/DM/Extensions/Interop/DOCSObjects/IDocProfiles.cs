using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    /// <summary>
    /// 
    /// API Description -> IF_API_DOCPROFILES
    /// IF_USAGE_Extension - Profiles
    /// Document Profile Collection - This interface represents a collection of IProfile objects.
    /// </summary>
    [ComVisible(true)]
    [ComImport]
    [Guid("1CF0DE88-8CAE-11D1-82A2-0060083F9B01")]
    public interface IDocProfiles : IEnumerable
    {
        /// <summary>
        /// Return the profile at the specified index. The first profile in the collection has index 1.
        /// </summary>
        /// <param name="vIndex">
        /// [in] The index of the profile
        /// </param>
        /// <param name="pVal">
        ///  [out, retval]  IProfile** (The profile at the supplied index)
        /// </param>
        [DispId(0)]
        IProfile this[[In, MarshalAs(UnmanagedType.Struct)] object vIndex] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Retrieve the number of profiles in the collection.
        /// </summary>
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
    }
}
