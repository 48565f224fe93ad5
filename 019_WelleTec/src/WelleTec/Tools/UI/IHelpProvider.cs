/*
 * Contract for reading and assigning help text per Windows Forms control.
 */
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	public interface IHelpProvider
	{
		string GetHelpText(Control control);
		void SetHelpText(Control control, string helpText);
	}
}
