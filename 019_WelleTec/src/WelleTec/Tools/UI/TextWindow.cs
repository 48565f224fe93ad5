/*
 * A fixed dialog that shows a read-only, non-wrapping monospace RichTextBoxPlus, optionally filled
 * from a text file when the form loads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace WelleTec.Tools.UI
{
	public class TextWindow : System.Windows.Forms.Form
	{
		private WelleTec.Tools.UI.RichTextBoxPlus tbLog;

		private System.ComponentModel.Container components;
		private string strFile;

		public TextWindow()
		{
			InitializeComponent();

			tbLog.Font = new Font(System.Drawing.FontFamily.GenericMonospace, 9, FontStyle.Regular);
			tbLog.Size = this.ClientSize;
			strFile = null;
		}

		public TextWindow(string strTitle) : this()
		{
			this.Text = strTitle;
		}

		public TextWindow(string strTitle, string strFile) : this(strTitle)
		{
			this.strFile = strFile;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			if (strFile == null)
				return;
			// Each line is appended with a newline through AppendTextSmooth, then the caret is put
			// back at the start; without a file name the box stays empty.
			System.IO.StreamReader r = new System.IO.StreamReader(strFile);
			string strLine;
			while ((strLine = r.ReadLine()) != null)
			{
				tbLog.AppendTextSmooth(strLine + Environment.NewLine);
			}
			r.Close();
			tbLog.SelectionStart = 0;
			tbLog.SelectionLength = 0;
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		private void InitializeComponent()
		{
			this.tbLog = new WelleTec.Tools.UI.RichTextBoxPlus();
			this.SuspendLayout();
			// 
			// tbLog
			// 
			this.tbLog.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbLog.FirstVisibleLine = 0;
			this.tbLog.Location = new System.Drawing.Point(0, 0);
			this.tbLog.Name = "tbLog";
			this.tbLog.ReadOnly = true;
			this.tbLog.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedBoth;
			this.tbLog.Size = new System.Drawing.Size(592, 368);
			this.tbLog.TabIndex = 0;
			this.tbLog.Text = "";
			this.tbLog.WordWrap = false;
			// 
			// TextWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 366);
			this.Controls.Add(this.tbLog);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TextWindow";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
