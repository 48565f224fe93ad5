using System.Drawing;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Container split into a header panel (panel1, docked to the top) and a content panel
	/// (panel2, filling the rest), which derived controls such as ExpandablePanel show or hide.
	/// </summary>
	public class DividedContainer : UserControl
	{
		protected Panel panel1;
		protected Panel panel2;

		public DividedContainer()
		{
			panel1 = new Panel();
			panel2 = new Panel();
			SuspendLayout();
			panel1.Dock = DockStyle.Top;
			panel1.Name = "panel1";
			panel1.Size = new Size(140, 20);
			panel2.Dock = DockStyle.Fill;
			panel2.Name = "panel2";
			Controls.Add(panel2);
			Controls.Add(panel1);
			ResumeLayout(false);
		}
	}
}
