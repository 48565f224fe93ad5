using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    /// <summary>
    /// 
    /// API Description -> IF_API_BCVERB
    /// IF_USAGE_Extension
    /// BC Verb - This represents a single menu item.
    /// </summary>
    [ComVisible(true)]
    [ComImport]
    [Guid("560CC8F7-B1A4-11D1-8AF5-00609775D351")]
    public interface IBCVerb
    {
        /// <summary>
        /// This attribute sets and retrieves the ID property of a verb.
        /// </summary>
		[DispId(1)]
        string ID { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAsAttribute(UnmanagedType.BStr)] get;}
    }
}
