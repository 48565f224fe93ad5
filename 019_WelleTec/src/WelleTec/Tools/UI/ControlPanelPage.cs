using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Base page for the control panel.
	/// </summary>
	public class ControlPanelPage : System.Windows.Forms.UserControl, IHelpProvider
	{
		#region Designer Members
		private System.ComponentModel.IContainer components;
		protected internal System.Windows.Forms.ToolTip tooltipPage;
		#endregion

		#region Private Declarations
		private System.EventHandler pageNameChanged;
		/// <summary>
		/// Starts empty, not null.
		/// </summary>
		private string strPageName = "";
		#endregion

		#region Public Constructors
		/// <summary>
		/// Constructs a new instance of <see cref="ControlPanelPage"/>.
		/// </summary>
		public ControlPanelPage()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Designer Generated Code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// Represents the localized name of this instance of <see cref="ControlPanelPage"/>.
		/// </summary>
		[
		Category("Appearance"),
		Browsable(true),
		Description("The name of this page."),
		Localizable(true)
		]
		public string PageName
		{
			get { return strPageName; }
			set 
			{
				strPageName = value;
				// Raised on every assignment, including one that sets the same value.
				if (pageNameChanged != null) 
					pageNameChanged(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Public Events
		/// <summary>
		/// Occurs when <see cref="ControlPanelPage.PageName"/> changes.
		/// </summary>
		public event System.EventHandler PageNameChanged
		{
			add
			{
				pageNameChanged += value;
			}
			remove
			{
				pageNameChanged -= value;
			}
		}
		#endregion

		#region Protected Methods
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad (e);
			// Runs after base.OnLoad, so Load handlers still see the unlocalised texts.
			Localizer.Localize(this);
		}
		#endregion

		#region Public Methods and Events
		/// <summary>
		/// Loads the settings of this page.
		/// </summary>
		public virtual void OnLoadSettings()
		{
		}

		/// <summary>
		/// Saves the settings of this page.
		/// </summary>
		public virtual void OnSaveSettings()
		{
		}

		/// <summary>
		/// Validates the specified values in the panel.
		/// </summary>
		protected internal virtual bool OnValidateSettings()
		{
			// Base defaults are: valid, not dirty, and the system check passes. Subclasses
			// override only what they need.
			return true;
		}

		/// <summary>
		/// Returns whether this page is dirty.
		/// </summary>
		/// <returns>Returns true if dirty, false otherwise.</returns>
		public virtual bool OnIsDirty()
		{
			return false;
		}

		/// <summary>
		/// Runs the specified system check.
		/// </summary>
		/// <param name="listProblems">An array list of strings back to the control. The general class will present the strings.</param>
		/// <returns>Returns true if system check is successful.</returns>
		public virtual bool OnSystemCheck(ref ArrayList listProblems)
		{
			// The base implementation leaves listProblems untouched.
			return true;
		}
		#endregion

		#region Interface Implementations
		/// <summary>
		/// Help text is the tooltip text. The tooltip is created inactive, so the text is stored
		/// for help without appearing on hover.
		/// </summary>
		public virtual String GetHelpText(Control control)
		{
			return this.tooltipPage.GetToolTip(control);
		}

		/// <summary>
		/// Sets the help text for the specified <see cref="Control"/>.
		/// </summary>
		/// <param name="control">
		/// The <see cref="Control"/> to set help text for.
		/// </param>
		/// <param name="strHelpText">
		/// The localized help text.
		/// </param>
		public void SetHelpText(Control control, string strHelpText)
		{
			tooltipPage.SetToolTip(control, strHelpText);
		}
		#endregion

		#region Designer Generated Code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			//
			// tooltipPage
			//
			this.tooltipPage = new System.Windows.Forms.ToolTip(this.components);
			this.tooltipPage.Active = false;
			//
			// ControlPanelPage
			//
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "ControlPanelPage";
			this.Size = new System.Drawing.Size(640, 376);
		}
		#endregion
	}
}
