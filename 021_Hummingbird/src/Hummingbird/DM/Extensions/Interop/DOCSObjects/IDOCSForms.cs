using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;


namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    /// <summary>
    /// 
    /// API Description -> IF_API_DOCSFORMS
    /// IF_USAGE_Extension
    /// </summary>
    [Guid("C47B9C90-9A59-11D2-A1A7-00A024746293")]
    [ComVisible(true)]
    [ComImport]
    [DefaultMember("Item")]
    public interface IDOCSForms : IEnumerable
    {
        /// <summary>
        /// Gets the IEnumerator interface that is supported by the object over which you are iterating(Application.Documents).
        /// </summary>
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4)]
        IEnumerator GetEnumerator();
    }
}
