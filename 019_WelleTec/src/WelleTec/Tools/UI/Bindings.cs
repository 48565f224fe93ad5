/*
 * Recursively clears the data bindings of every control in the collection and of all their nested
 * children.
 */
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	public class Bindings
	{
		public static void ClearBindings(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				control.DataBindings.Clear();
				if (control.Controls.Count > 0)
					ClearBindings(control.Controls);
			}
		}
	}
}
