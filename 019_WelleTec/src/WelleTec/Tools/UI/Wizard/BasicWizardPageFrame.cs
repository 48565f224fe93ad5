/*
 * Shows a wizard page under a header with a title, a subtitle and an image. When a page is added,
 * the frame subscribes to its title and subtitle change events if the page implements
 * IBasicWizardPage, then refreshes both labels. Before removal it unsubscribes from those events.
 * Pages that don't implement the interface get an empty title and subtitle.
 */
using System;

namespace WelleTec.Tools.UI.Wizard
{
	public partial class BasicWizardPageFrame : WizardPageFrame
	{
		private System.Windows.Forms.TableLayoutPanel panelHeader;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelSubtitle;
		private System.Windows.Forms.PictureBox picLogo;

		public BasicWizardPageFrame()
		{
			InitializeComponent();
		}

		public System.Drawing.Image HeaderImage
		{
			get
			{
				return picLogo.Image;
			}
			set
			{
				this.picLogo.Image = value;
			}
		}
		
		protected override void OnPageAdded(EventArgs args)
		{
			if (this.Page is IBasicWizardPage)
			{
				((IBasicWizardPage)this.Page).TitleChanged += new EventHandler(this.Page_TextChanged);
				((IBasicWizardPage)this.Page).SubtitleChanged += new EventHandler(this.Page_SubtitleChanged);
			}
			// Both labels are refreshed even for pages without the interface, so they are cleared
			// to empty rather than keeping the previous page's text.
			this.UpdateTitle();
			this.UpdateSubtitle();
			base.OnPageAdded(args);
		}

		protected override void OnPageRemoving(EventArgs args)
		{
			// Removing with a new delegate still works, because delegates compare equal by target
			// and method.
			if (this.Page is IBasicWizardPage)
			{
				((IBasicWizardPage)this.Page).TitleChanged -= new EventHandler(this.Page_TextChanged);
				((IBasicWizardPage)this.Page).SubtitleChanged -= new EventHandler(this.Page_SubtitleChanged);
			}
			base.OnPageRemoving(args);
		}

		private void Page_SubtitleChanged(object sender, EventArgs e)
		{
			this.UpdateSubtitle();
		}

		private void Page_TextChanged(object sender, EventArgs e)
		{
			this.UpdateTitle();
		}

		private void UpdateTitle()
		{
			this.labelTitle.Text = (this.Page is IBasicWizardPage ? ((IBasicWizardPage)this.Page).Title : "");
		}

		private void UpdateSubtitle()
		{
			this.labelSubtitle.Text = (this.Page is IBasicWizardPage ? ((IBasicWizardPage)this.Page).Subtitle : "");
		}
	}
}
