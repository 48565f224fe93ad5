/*
 * Base wizard page that keeps its own button settings and pushes them to the wizard's buttons only
 * while it is shown, between PageBegin and PageEnd. Every settings setter calls ApplyButtons,
 * which does nothing while the page is not shown. The explicit interface members are the wizard's
 * entry points and forward to the virtual On* hooks. As an item of a sequence, the page always
 * reports itself as a page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelleTec.Tools.UI.Wizard
{
	/// <summary>
	/// Base page of the wizard framework. The button settings (Show/Enable Back, Next, Cancel) are
	/// kept by the page, applied to the wizard's buttons when the page begins, and passed straight
	/// on while the page is shown. The On* methods are the hooks derived pages override.
	/// </summary>
	public class WizardPage : UserControl, IBasicWizardPage
	{
		/// <summary>
		/// Non-null only from PageBegin until PageEnd.
		/// </summary>
		private IWizardButtons buttons;
		private string title = "";
		private string subtitle = "";
		private bool showBack = true, enableBack = true, showNext = true, enableNext = true, showCancel = true, enableCancel = true;
		/// <summary>
		/// One-way flags set by DisableBack and HideBack. Nothing in this class clears them, so
		/// they override EnableBack and ShowBack for the rest of the page's life.
		/// </summary>
		private bool backDisabled, backHidden;
		private bool suppressConfirmCancellation;
		private Type customFrameType;
		private string nextText;
		private Control defaultControl;

		public WizardPage()
		{
			this.Name = "WizardPage";
			this.Size = new System.Drawing.Size(474, 312);
		}

		[Category("Appearance"), DefaultValue("")]
		public string Title
		{
			get { return this.title; }
			// Listeners are told after the new value is stored, so they can read it back.
			set { this.title = value; this.TitleChanged?.Invoke(this, EventArgs.Empty); }
		}

		[Category("Appearance"), DefaultValue("")]
		public string Subtitle
		{
			get { return this.subtitle; }
			set { this.subtitle = value; this.SubtitleChanged?.Invoke(this, EventArgs.Empty); }
		}

		public event EventHandler TitleChanged;
		public event EventHandler SubtitleChanged;

		/// <summary>
		/// The wizard's buttons while this page is shown, otherwise null.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected IWizardButtons Buttons
		{
			get { return this.buttons; }
		}

		[Category("Behavior"), DefaultValue(true)]
		public bool ShowBack
		{
			get { return this.showBack; }
			set { this.showBack = value; this.ApplyButtons(); }
		}

		[Category("Behavior"), DefaultValue(true)]
		public bool EnableBack
		{
			get { return this.enableBack; }
			set { this.enableBack = value; this.ApplyButtons(); }
		}

		[Category("Behavior"), DefaultValue(true)]
		public bool ShowNext
		{
			get { return this.showNext; }
			set { this.showNext = value; this.ApplyButtons(); }
		}

		[Category("Behavior"), DefaultValue(true)]
		public bool EnableNext
		{
			get { return this.enableNext; }
			set { this.enableNext = value; this.ApplyButtons(); }
		}

		[Category("Behavior"), DefaultValue(true)]
		public bool ShowCancel
		{
			get { return this.showCancel; }
			set { this.showCancel = value; this.ApplyButtons(); }
		}

		[Category("Behavior"), DefaultValue(true)]
		public bool EnableCancel
		{
			get { return this.enableCancel; }
			set { this.enableCancel = value; this.ApplyButtons(); }
		}

		[Category("Behavior"), DefaultValue(false)]
		public bool SuppressConfirmCancellation
		{
			get { return this.suppressConfirmCancellation; }
			set { this.suppressConfirmCancellation = value; }
		}

		/// <summary>
		/// Text of the Next button while this page is shown; null keeps the wizard's own text.
		/// </summary>
		[Category("Appearance"), DefaultValue(null)]
		public string NextText
		{
			get { return this.nextText; }
			// Setting null while the page is shown leaves the text the buttons already have,
			// because ApplyButtons then skips NextText.
			set { this.nextText = value; this.ApplyButtons(); }
		}

		/// <summary>
		/// The control that gets the focus when the page begins.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control DefaultControl
		{
			get { return this.defaultControl; }
			set { this.defaultControl = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Type CustomFrameType
		{
			get { return this.customFrameType; }
			set { this.customFrameType = value; }
		}

		[Browsable(false)]
		public Control Control
		{
			get { return this; }
		}

		private void ApplyButtons()
		{
			if (this.buttons == null)
				return;
			// With ShowBack true but HideBack called, Back is hidden. Both the setting and the
			// flag must allow it.
			this.buttons.ShowBack = this.showBack && !this.backHidden;
			this.buttons.EnableBack = this.enableBack && !this.backDisabled;
			this.buttons.ShowNext = this.showNext;
			this.buttons.EnableNext = this.enableNext;
			this.buttons.ShowCancel = this.showCancel;
			this.buttons.EnableCancel = this.enableCancel;
			if (this.nextText != null)
				this.buttons.NextText = this.nextText;
		}

		/// <summary>
		/// WizardSequencer calls this on the wizard's first page, and on a sequence's first page
		/// when that sequence prevents going back.
		/// </summary>
		public void DisableBack()
		{
			this.backDisabled = true;
			this.ApplyButtons();
		}

		public void HideBack()
		{
			this.backHidden = true;
			this.ApplyButtons();
		}

		public void PerformClickBack()
		{
			// The click methods do nothing while the page is not shown.
			if (this.buttons != null)
				this.buttons.PerformClickBack();
		}

		public void PerformClickNext()
		{
			if (this.buttons != null)
				this.buttons.PerformClickNext();
		}

		public void PerformClickCancel()
		{
			if (this.buttons != null)
				this.buttons.PerformClickCancel();
		}

		protected virtual void OnPageBegin() { }
		protected virtual void OnPageEnd() { }
		protected virtual void OnValidate(WizardCancelableEventArgs e) { }
		protected virtual void OnBack(WizardCancelableEventArgs e) { }
		protected virtual void OnNext(WizardCancelableEventArgs e) { }
		protected virtual void OnCancel(WizardCancelableEventArgs e) { }

		#region IWizardPage Members

		void IWizardPage.PageBegin(IWizardButtons wizardButtons)
		{
			// Buttons are stored and applied before OnPageBegin, so an override's setting changes
			// reach the buttons at once. The default control is focused last, after the hook has
			// run.
			this.buttons = wizardButtons;
			this.ApplyButtons();
			this.OnPageBegin();
			if (this.defaultControl != null)
				this.defaultControl.Select();
		}

		void IWizardPage.PageEnd()
		{
			// OnPageEnd still sees Buttons; after it, later setter calls only store their values.
			this.OnPageEnd();
			this.buttons = null;
		}

		/// <summary>
		/// The cancelable arguments go through unchanged, so a hook can stop the move by cancelling
		/// them.
		/// </summary>
		void IWizardPage.PageValidate(WizardCancelableEventArgs e) { this.OnValidate(e); }
		void IWizardPage.Back(WizardCancelableEventArgs e) { this.OnBack(e); }
		void IWizardPage.Next(WizardCancelableEventArgs e) { this.OnNext(e); }
		void IWizardPage.Cancel(WizardCancelableEventArgs e) { this.OnCancel(e); }

		#endregion

		#region IWizardSequencable Members

		bool IWizardSequencable.IsPage
		{
			get { return true; }
		}

		IWizardPage IWizardSequencable.GetPage()
		{
			return this;
		}

		WizardSequence IWizardSequencable.GetSequence()
		{
			// Callers must check IsPage first, as WizardSequencer does before choosing GetPage or
			// GetSequence.
			throw new InvalidOperationException("Cannot get a sequence from a page.");
		}

		#endregion
	}
}
