namespace WelleTec.Tools.UI
{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Provides a panel that can expand and collapse a second panel.
	/// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
    public class ExpandablePanel : DividedContainer
	{
		/// <summary>
		/// OnLoad copies this into Expanded, so this value, not Expanded, decides whether the
		/// detail panel starts shown or hidden.
		/// </summary>
		private bool initiallyExpanded = false;
		/// <summary>
		/// Starts true so the detail panel is visible in the designer. At load it is replaced by
		/// InitiallyExpanded.
		/// </summary>
		private bool expanded = true;
ExpandablePanelExpansionStyle expansionStyle = ExpandablePanelExpansionStyle.Button;
		private const ExpandablePanelExpansionStyle defExpansionStyle = ExpandablePanelExpansionStyle.Button;
		private string expandText = ">>";
		private const string defExpandText = ">>";
		private string collapseText = "<<";
		private const string defCollapseText = "<<";
		private System.Drawing.Image collapseImage = WelleTec.Tools.Properties.Resources.Collapse;
		private System.Drawing.Image expandImage = WelleTec.Tools.Properties.Resources.Expand;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button expandButton;
		/// <summary>
		/// This is simply just a panel to display when the second panel is collapsed.
		/// </summary>
		protected System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.LinkLabel expandLink;
		private System.Windows.Forms.Label expandLabel;
		private System.Windows.Forms.PictureBox expandPicture;

#region Designer Properties
		/// <summary>
		/// Get/set whether the panel is expanded.
		/// </summary>
		[Category("Expansion")]
		[Description("Whether the hidable content panel is expanded")]
		[DefaultValue(true)]
		public bool Expanded
		{
			get
			{
				return expanded;
			}
			set
			{
				expanded = value;
				// Refreshes both panel2's visibility and the widgets on every set, even when the
				// value is unchanged.
				UpdateAppearance();
			}
		}

		/// <summary>
		/// Get/set whether the panel will be initially expanded when loaded.
		/// </summary>
		[Category("Expansion")]
		[Description("Whether the hidable content panel will be expanded on load")]
		[DefaultValue(false)]
		public bool InitiallyExpanded
		{
			get
			{
				return initiallyExpanded;
			}
			set
			{
				initiallyExpanded = value;
			}
		}

		/// <summary>
		/// Get/set the widget that will be used for expanding/collpasing the showable panel.
		/// </summary>
		[Category("Expansion")]
		[Description("Indicates the type of widget that will be used to allow the user to show or hide the showable content panel")]
		[DefaultValue(defExpansionStyle)]
		public ExpandablePanelExpansionStyle ExpansionStyle
		{
			get
			{
				return expansionStyle;
			}
			set
			{
				expansionStyle = value;
				// Switches which widget is shown but leaves panel2's visibility alone.
				UpdateExpansionWidgetAppearance();
			}
		}

		/// <summary>
		/// Get/set the text to use for the widget that expands the panel.
		/// </summary>
		/// <value></value>
		/// <remarks>When the widget is a <see cref="Button"/>, this text is only used if the 
		/// <see cref="ExpandImage"/> is not set (i.e., null).</remarks>
		[Category("Expansion")]
		[Description("The text to use for the widget that will expand the control (e.g., >>, Show Details, More Info).  NOTE:  If the expansion style is Button and ExpandImage is set, the ExpandText will not be displayed.")]
		[DefaultValue(defExpandText)]
		public string ExpandText
		{
			get { return expandText; }
			// Does not refresh the widgets. The new text appears after the next toggle, style
			// change or load. The other text and image setters behave the same way.
			set
			{
				expandText = value;
			}
		}

		/// <summary>
		/// Get/set the text to use for the widget that expands the panel.
		/// </summary>
		/// <value></value>
		/// <remarks>When the widget is a <see cref="Button"/>, this text is only used if the 
		/// <see cref="CollapseImage"/> is not set (i.e., null).</remarks>
		[Category("Expansion")]
		[Description("The text to use for the widget that will collapse the control (e.g., <<, Hide Details, Less Info).  NOTE:  If the expansion style is Button and CollapseImage is set, the CollapseText will not be displayed.")]
		[DefaultValue(defCollapseText)]
		public string CollapseText
		{
			get { return collapseText; }
			set
			{
				collapseText = value;
			}
		}

		/// <summary>
		/// Get/set the image to use for the widget that expands the panel.
		/// </summary>
		/// <value></value>
		/// <remarks>This value is not used unless the <see cref="ExpansionStyle"/> is <see cref="ExpandablePanelExpansionStyle.ClickableImage"/>
		/// or <see cref="ExpandablePanelExpansionStyle.Button"/>.  When the widget is a <see cref="Button"/>, and this is null, then the
		/// <see cref="ExpandText"/> is used.</remarks>
		[Category("Expansion")]
		[Description("The image to use for the widget that will expand the control when the expansion style is ClickableImage or Button.  NOTE:  If the expansion style is Button and ExpandImage is set, the ExpandText will not be displayed.")]
		public System.Drawing.Image ExpandImage
		{
			get { return expandImage; }
			set
			{
				expandImage = value;
			}
		}

		/// <summary>
		/// Get/set the image to use for the widget that expands the panel.
		/// </summary>
		/// <value></value>
		/// <remarks>This value is not used unless the <see cref="ExpansionStyle"/> is <see cref="ExpandablePanelExpansionStyle.ClickableImage"/>
		/// or <see cref="ExpandablePanelExpansionStyle.Button"/>.  When the widget is a <see cref="Button"/>, and this is null, then the
		/// <see cref="CollapseText"/> is used.</remarks>
		[Category("Expansion")]
		[Description("The image to use for the widget that will collapse the control when the expansion style is ClickableImage or Button.  NOTE:  If the expansion style is Button and CollapseImage is set, the CollapseText will not be displayed.")]
		public System.Drawing.Image CollapseImage
		{
			get { return collapseImage; }
			set
			{
				collapseImage = value;
			}
		}
#endregion Designer Properties
		/// <summary>
		/// Constructor
		/// </summary>
		public ExpandablePanel() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void UpdateExpansionWidgetAppearance()
		{
			// Shows at most one widget, the one matching the style. A style that matches none of
			// these four hides every widget.
			this.expandButton.Visible = expansionStyle == ExpandablePanelExpansionStyle.Button;
			this.expandLink.Visible = expansionStyle == ExpandablePanelExpansionStyle.Link;
			this.expandLabel.Visible = expansionStyle == ExpandablePanelExpansionStyle.ClickableText;
			this.expandPicture.Visible = expansionStyle == ExpandablePanelExpansionStyle.ClickableImage;

			// The widget shows the action a click will take. While expanded it offers collapse,
			// and while collapsed it offers expand.
			System.Drawing.Image image = (expanded ? collapseImage : expandImage);
			this.expandButton.Image = image;
			this.expandPicture.Image = image;

			string text = (expanded ? collapseText : expandText);
			// A Button with an image gets no text. The link and label always get the text, and the
			// picture box ignores text.
			if (image != null && expansionStyle == ExpandablePanelExpansionStyle.Button)
			{
				text = string.Empty;
			}
			this.expandButton.Text = text;
			this.expandLink.Text = text;
			this.expandLabel.Text = text;
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // Goes through the property so panel2's visibility is applied at load. Whatever
            // Expanded held before load is overwritten here.
            Expanded = this.initiallyExpanded;

            this.UpdateExpansionWidgetAppearance();
        }

		private void UpdateAppearance()
        {
            // Only panel2 is hidden. panel1 holds the expand widgets and stays visible, so the
            // user can always expand again.
            this.panel2.Visible = this.expanded;

            UpdateExpansionWidgetAppearance();
		}

		/// <summary>
		/// All four widgets share this handler. Only the visible one can be clicked, so each click
		/// flips the state once.
		/// </summary>
		private void expandWidget_Click(object sender, EventArgs e)
		{
			Expanded = !expanded;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.expandButton = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.expandLink = new System.Windows.Forms.LinkLabel();
			this.expandLabel = new System.Windows.Forms.Label();
			this.expandPicture = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.expandPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.expandButton);
			this.panel1.Controls.Add(this.expandLink);
			this.panel1.Controls.Add(this.expandLabel);
			this.panel1.Controls.Add(this.expandPicture);
			this.panel1.Size = new System.Drawing.Size(140, 20);
			// 
			// expandButton
			// 
			this.expandButton.AutoSize = true;
			this.expandButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.expandButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.expandButton.Location = new System.Drawing.Point(20, 0);
			this.expandButton.Name = "expandButton";
			this.expandButton.Size = new System.Drawing.Size(29, 20);
			this.expandButton.TabIndex = 0;
			this.expandButton.Text = defExpandText;
			this.expandButton.UseVisualStyleBackColor = true;
			this.expandButton.Click += new System.EventHandler(this.expandWidget_Click);
			// 
			// panel3
			// 
			this.panel3.AutoSize = true;
			this.panel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.MinimumSize = new System.Drawing.Size(20, 20);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(20, 20);
			this.panel3.TabIndex = 1;
			// 
			// expandLink
			// 
			this.expandLink.AutoSize = true;
			this.expandLink.Dock = System.Windows.Forms.DockStyle.Right;
			this.expandLink.Location = new System.Drawing.Point(49, 0);
			this.expandLink.Name = "expandLink";
			this.expandLink.Size = new System.Drawing.Size(39, 13);
			this.expandLink.TabIndex = 2;
			this.expandLink.TabStop = true;
			this.expandLink.Text = "Details";
			this.expandLink.Click += new System.EventHandler(this.expandWidget_Click);
			// 
			// expandLabel
			// 
			this.expandLabel.AutoSize = true;
			this.expandLabel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.expandLabel.Dock = System.Windows.Forms.DockStyle.Right;
			this.expandLabel.Location = new System.Drawing.Point(88, 0);
			this.expandLabel.Name = "expandLabel";
			this.expandLabel.Size = new System.Drawing.Size(39, 13);
			this.expandLabel.TabIndex = 0;
			this.expandLabel.Text = "Details";
			this.expandLabel.Click += new System.EventHandler(this.expandWidget_Click);
			// 
			// expandPicture
			// 
			this.expandPicture.Dock = System.Windows.Forms.DockStyle.Right;
			this.expandPicture.Location = new System.Drawing.Point(127, 0);
			this.expandPicture.Name = "expandPicture";
			this.expandPicture.Size = new System.Drawing.Size(13, 20);
			this.expandPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.expandPicture.TabIndex = 3;
			this.expandPicture.TabStop = false;
			this.expandPicture.Click += new System.EventHandler(this.expandWidget_Click);
			// 
			// ExpandablePanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "ExpandablePanel";
			this.Size = new System.Drawing.Size(140, 40);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.expandPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
