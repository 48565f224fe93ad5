using System.Windows.Forms;

namespace WelleTec.Tools.Input
{
	/// <summary>
	/// Keyboard state read by the service diagnostics window: Shift held down, and the Scroll Lock
	/// toggle that pauses its output. The toggle is kept here, so ToggleKey and IsKeyToggled agree
	/// on every platform.
	/// </summary>
	public static class KeyState
	{
		public enum VirtualKey
		{
			SHIFT = 0x10,
			SCROLL = 0x91,
		}

		private static bool scrollToggled;

		public static bool IsAsyncKeyDown(VirtualKey key)
		{
			return key == VirtualKey.SHIFT && (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
		}

		public static bool IsKeyToggled(VirtualKey key)
		{
			return key == VirtualKey.SCROLL && scrollToggled;
		}

		public static void ToggleKey(VirtualKey key)
		{
			if (key == VirtualKey.SCROLL)
				scrollToggled = !scrollToggled;
		}
	}
}
