// Stands in for the MimeMap coclass of the COM interop for "Active DS IIS Namespace Provider"
// (adsiis.dll), next to the IISMimeType interface already held here; only what Iis5Helper calls.
namespace IISOle
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// An IIS MIME entry; <c>new MimeMap()</c> creates the COM object.
	/// </summary>
	[ComImport, Guid("9036B027-A780-11D0-9B3D-0080C710EF95"), CoClass(typeof(MimeMapClass))]
	public interface MimeMap : IISMimeType
	{
	}

	/// <summary>
	/// The MimeMap COM class.
	/// </summary>
	[ComImport, Guid("9036B028-A780-11D0-9B3D-0080C710EF95")]
	public class MimeMapClass
	{
	}
}
