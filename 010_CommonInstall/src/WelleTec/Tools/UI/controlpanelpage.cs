using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.ComponentModel;

namespace WelleTec.Tools.UI
{
	/// <summary>
	///This Class is used to declare the basic methods that should be implemented 
	///when creating child pages for the control panel.
	/// </summary>
	public class ControlPanelPage : UserControl, IHelpProvider
	{
		/// <summary>
		/// Holds the help text for each control. It is created inactive, so the text is stored but
		/// does not pop up on hover.
		/// </summary>
		protected internal System.Windows.Forms.ToolTip tooltipPage;
		private System.ComponentModel.IContainer components;
	
		public ControlPanelPage()
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// The tooltip is owned by components, so it is disposed here too.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tooltipPage = new System.Windows.Forms.ToolTip(this.components);
			this.tooltipPage.Active = false;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "ControlPanelPage";
			this.Size = new System.Drawing.Size(640, 376);
		}
		#endregion

		/// <summary>
		/// Starts empty rather than null, so PageName returns a string until null is assigned.
		/// </summary>
		private string strPageName = "";
		public event EventHandler PageNameChanged = null;

		[Category("Appearance"),
		Browsable(true),
		Description("The name of this page."),
		Localizable(true)]
		public string PageName 
		{
			get{return strPageName;}
			set{
				// The event is raised on every set, even when the name is unchanged.
				strPageName = value;
				// With no subscribers the event is null, so it is checked before raising.
				if(PageNameChanged != null)
				{
					PageNameChanged(this, EventArgs.Empty);
				}
			}
		}


		/// <summary>
		/// Used to load the visual elements of the page with values from the config file.
		/// </summary>
		public virtual void OnLoadSettings()
		{

		}


		/// <summary>
		/// Used to save the values in the visual elements to the data members on the child page. 
		/// Note that this method does not save the values to the config file. The user 
		/// can choose to cancel the dialog afterwards, preventing any changes from being made.
		/// </summary>
		public virtual void OnSaveSettings()
		{
		}


		/// <summary>
		/// Used to validate user input. For example, if an IP Address, e-mail Address, or a
		/// numeric value is required by the responsible component, this function can perform 
		/// a check for valid input in this text box. If the input is found to be invalid, a 
		/// message should be displayed to the user, and this function should return false. 
		/// This function will be called before calling OnSaveSettings(), so it is assured that 
		/// valid input will be saved to the data members on a child page.
		/// </summary>
		/// <returns>True if settings are valid, False if not</returns>
		protected internal virtual bool OnValidateSettings()
		{
			// By default a page with nothing to check always passes.
			return true;
		}

		public virtual bool OnIsDirty()
		{
			// By default a page never reports unsaved changes.
			return false;
		}

		/// <summary>
		/// Used to validate the backend ConfigAccessor snap-in DLLs. This function will be called
		/// before PushData or PullData is called to ensure that the backend DLL is running. 
		/// All child pages should pass a list of problems as a parameter to this method. Any problems 
		/// encountered while checking for backend DLL errors should be added to the passed in ArrayList.
		/// At the end of the method, if any problems were encountered, this method should return False, 
		/// otherwise, this method should return True.
		/// </summary>
		/// <param name="listProblems"></param>
		/// <returns>True if there are no backend problems, False if there are.</returns>
		public virtual bool OnSystemCheck(ref ArrayList listProblems)
		{
			// By default nothing is added to the list and no problems are reported.
			return true;
		}


		public virtual string GetHelpText(System.Windows.Forms.Control control)
		{
			return tooltipPage.GetToolTip(control);
		}


		public void SetHelpText(System.Windows.Forms.Control control, string strHelpText)
		{
			tooltipPage.SetToolTip(control, strHelpText);
		}

		protected override void OnLoad(EventArgs e)
		{
			// The base call raises Load first, so Load handlers run before the page text is
			// translated.
			base.OnLoad (e);
			//Localize the user control
			Localizer.Localize(this);
		}
	}
}
