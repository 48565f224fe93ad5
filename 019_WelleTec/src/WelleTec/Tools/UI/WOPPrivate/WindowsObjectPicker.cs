using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI.WOPPrivate
{
	/// <summary>
	/// The Windows directory object picker (CLSID_DsObjectPicker); used through
	/// IWindowsObjectPicker.
	/// </summary>
	[ComImport, Guid("17D6CCD8-3B7B-11D2-B9E0-00C04FD8DBF7")]
	internal class WindowsObjectPicker
	{
	}
}
