using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// User control counterpart of BaseForm: OnShown(PaintEventArgs) runs on the first paint after
	/// the control becomes visible, and whatsThisTips holds the help texts of its controls.
	/// </summary>
	public class BaseControl : UserControl
	{
		protected internal ToolTip whatsThisTips = new ToolTip();
		private bool paintedSinceUnvisible;

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!paintedSinceUnvisible)
			{
				paintedSinceUnvisible = true;
				OnShown(e);
			}
		}

		protected override void OnVisibleChanged(System.EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible)
				paintedSinceUnvisible = false;
		}

		protected virtual void OnShown(PaintEventArgs e)
		{
		}
	}
}
