using System;
using System.Drawing;

namespace WelleTec.Tools.UI.Toast.Controls
{
	/// <summary>
	/// A "standard" interface is provided to avoid clashing with any partial-class
	/// type names. This type is subclassed by all <see cref="PopupControl"/> classes.
	/// </summary>
	public interface IControl
	{
		/// <summary>
		/// Every popup control exposes these members, so callers can set content without knowing
		/// the concrete type.
		/// </summary>
		string Message { get; set; }
		Image Image { get; set; }

		/// <summary>
		/// Set-only. The host assigns the handler but cannot read it back.
		/// </summary>
		EventHandler OnNavigate { set; }
	}
}
