/*
 * A user control that hosts one wizard page at a time inside a padded panel. Setting Page raises
 * PageRemoving and then detaches the old page's control. It then raises PageAdding, docks the new
 * control to fill the panel, raises PageAdded and focuses the control. In design mode, or when
 * ShowBounds is on, the panel paints a placeholder marking where pages go.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

#endregion

namespace WelleTec.Tools.UI.Wizard {
	public class WizardPageFrame : System.Windows.Forms.UserControl {
		private IWizardPage page;
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.Panel panelPage;

		public WizardPageFrame() {
			this.InitializeComponent();
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IWizardPage Page {
			[DebuggerStepThrough]
			get {
				return page;
			}
			set {
				// Layout is suspended across the whole swap so that the remove and the add lead to
				// a single layout pass at ResumeLayout.
				this.panelPage.SuspendLayout();
				if(page != null) {
					this.OnPageRemoving(EventArgs.Empty);
					this.panelPage.Controls.Remove(page.Control);
				}
				// Assigning null only clears the panel; no adding or added events are raised.
				page = value;
				if(page != null) {
					this.OnPageAdding(EventArgs.Empty);
					page.Control.SuspendLayout();
					page.Control.Dock = System.Windows.Forms.DockStyle.Fill;
					this.panelPage.Controls.Add(page.Control);
					page.Control.ResumeLayout();
					this.OnPageAdded(EventArgs.Empty);
					page.Control.Focus();
				}
				this.panelPage.ResumeLayout();
			}
		}

		protected virtual void OnPageAdding(EventArgs args) {
			if(this.PageAdding != null) {
				this.PageAdding(this, args);
			}
		}

		[Browsable(true), Category("Action"), Description("Occurs when a page has been added.")]
		public event EventHandler PageAdding;

		protected virtual void OnPageAdded(EventArgs args) {
			if(this.PageAdded != null) {
				this.PageAdded(this, args);
			}
		}

		[Browsable(true), Category("Action"), Description("Occurs when a page has been added.")]
		public event EventHandler PageAdded;

		protected virtual void OnPageRemoving(EventArgs args) {
			if(this.PageRemoving != null) {
				this.PageRemoving(this, args);
			}
		}

		[Browsable(true), Category("Action"), Description("Occurs when a page has been removing.")]
		public event EventHandler PageRemoving;

		private void panelPage_Paint(object sender, PaintEventArgs e) {
			if(this.DesignMode || this.showBounds) {
				Rectangle pageBounds = new Rectangle();

				// The inner rectangle is the client area minus padding; with the default padding
				// of 5 and a 500x307 panel it is 490x297 at (5,5).
				pageBounds.X = 0 + (this.panelPage.ClientRectangle.X + this.panelPage.Padding.Left);
				pageBounds.Y = 0 + (this.panelPage.ClientRectangle.Y + this.panelPage.Padding.Top);
				pageBounds.Width = this.panelPage.ClientRectangle.Width - this.panelPage.Padding.Horizontal;
				pageBounds.Height = this.panelPage.ClientRectangle.Height - this.panelPage.Padding.Vertical;

				e.Graphics.FillRectangle(Brushes.LightSalmon, this.panelPage.ClientRectangle);
				e.Graphics.FillRectangle(Brushes.LightGreen, pageBounds);
				Font font = new Font(this.Font.FontFamily, 24f);
				string text = "Pages Go Here";
				SizeF sz = e.Graphics.MeasureString(text, font);
				// The caption is centred by offsetting it by half the unused width and half the
				// unused height.
				e.Graphics.DrawString(text, font, Brushes.Black, pageBounds.X + (pageBounds.Width - sz.Width) / 2, pageBounds.Y + (pageBounds.Height - sz.Height) / 2);
			}
		}

		#region ShowBounds (Registration)

		private bool showBounds;
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowBounds {
			get {
				return this.showBounds;
			}
			set {
				// The control repaints only on an actual change, so assigning the same value again
				// does nothing.
				if(this.showBounds != value) {
					this.showBounds = value;
					this.Refresh();
				}
			}
		}

		#endregion

		/// <summary>
		/// Padding affects only the design-time placeholder, so a repaint is forced only in design
		/// mode.
		/// </summary>
		private void panelPage_PaddingChanged(object sender, EventArgs e) {
			if(this.DesignMode) {
				this.Refresh();
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.panelPage = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			//
			// panelPage
			//
			this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPage.Location = new System.Drawing.Point(0, 0);
			this.panelPage.Name = "panelPage";
			this.panelPage.Padding = new System.Windows.Forms.Padding(5);
			this.panelPage.Size = new System.Drawing.Size(500, 307);
			this.panelPage.TabIndex = 3;
			this.panelPage.Paint += new System.Windows.Forms.PaintEventHandler(this.panelPage_Paint);
			this.panelPage.PaddingChanged += new System.EventHandler(this.panelPage_PaddingChanged);
			//
			// WizardPageFrame
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelPage);
			this.Name = "WizardPageFrame";
			this.Size = new System.Drawing.Size(500, 307);
			this.ResumeLayout(false);
		}
	}
}
