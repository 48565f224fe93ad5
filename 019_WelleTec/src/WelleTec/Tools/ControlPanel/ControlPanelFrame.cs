using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Tools.UI;

namespace WelleTec.Tools.ControlPanel
{
	/// <summary>
	/// Window holding control panel pages above an OK, Cancel and Apply bar. Derived panels place
	/// the pages (OnAddPage) and decide when settings are saved: OK runs OnOK, which applies;
	/// Apply runs OnApply(false). The base OnApply only validates the pages.
	/// </summary>
	public class ControlPanelFrame : BaseForm
	{
		protected internal Panel panelMain;
		protected internal Panel acceptancePanel;
		protected internal Button buttonOk;
		protected internal Button buttonCancel;
		protected internal Button buttonApply;
		protected readonly List<ControlPanelPage> pages = new List<ControlPanelPage>();

		public ControlPanelFrame()
		{
			panelMain = new Panel();
			acceptancePanel = new Panel();
			buttonOk = NewButton("buttonOk", "OK", 401, 1);
			buttonCancel = NewButton("buttonCancel", "Cancel", 482, 2);
			buttonApply = NewButton("buttonApply", "&Apply", 563, 3);
			acceptancePanel.SuspendLayout();
			SuspendLayout();
			panelMain.Dock = DockStyle.Fill;
			panelMain.Name = "panelMain";
			panelMain.Size = new Size(648, 372);
			acceptancePanel.Controls.AddRange(new Control[] { buttonOk, buttonCancel, buttonApply });
			acceptancePanel.Dock = DockStyle.Bottom;
			acceptancePanel.Name = "acceptancePanel";
			acceptancePanel.Size = new Size(648, 44);
			buttonOk.Click += delegate { if (OnOK()) { DialogResult = DialogResult.OK; Close(); } };
			buttonCancel.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
			buttonApply.Click += delegate { OnApply(false); };
			Controls.Add(panelMain);
			Controls.Add(acceptancePanel);
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			ClientSize = new Size(648, 416);
			Name = "ControlPanelFrame";
			acceptancePanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		private static Button NewButton(string name, string text, int x, int tabIndex)
		{
			Button button = new Button();
			button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			button.FlatStyle = FlatStyle.System;
			button.Location = new Point(x, 16);
			button.Name = name;
			button.Size = new Size(75, 23);
			button.TabIndex = tabIndex;
			button.Text = text;
			return button;
		}

		/// <summary>
		/// Adds a page when OnLoadedPage accepts it; its display name is its PageName, or its
		/// control name when PageName is empty.
		/// </summary>
		public void AddPage(ControlPanelPage page)
		{
			string displayName = string.IsNullOrEmpty(page.PageName) ? page.Name : page.PageName;
			if (!OnLoadedPage(page, displayName))
				return;
			pages.Add(page);
			OnAddPage(page, displayName);
		}

		protected virtual bool OnLoadedPage(ControlPanelPage page, string strDisplayName)
		{
			return true;
		}

		protected virtual void OnAddPage(ControlPanelPage page, string strDisplayName)
		{
		}

		/// <summary>
		/// The settings are loaded once the pages are in; the panel closes if that fails.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!DesignMode && !LoadSettings(true))
				Close();
		}

		protected virtual bool LoadSettings(bool bEnableErrorDialog)
		{
			foreach (ControlPanelPage page in pages)
				page.OnLoadSettings();
			return true;
		}

		protected virtual bool SaveSettings(bool bEnableErrorDialog)
		{
			foreach (ControlPanelPage page in pages)
				page.OnSaveSettings();
			OnSaveSettings();
			return true;
		}

		protected virtual void OnSaveSettings()
		{
		}

		protected virtual bool OnApply(bool bClosing)
		{
			foreach (ControlPanelPage page in pages)
			{
				if (!page.OnValidateSettings())
					return false;
			}
			return true;
		}

		protected virtual bool OnOK()
		{
			return OnApply(true);
		}

		protected virtual bool OnIsDirty()
		{
			foreach (ControlPanelPage page in pages)
			{
				if (page.OnIsDirty())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Settings that were never stored count as changed, so they get written.
		/// </summary>
		protected virtual bool IsDirty()
		{
			return OnIsDirty() || !SettingsExist();
		}

		protected virtual bool SettingsExist()
		{
			return true;
		}
	}
}
