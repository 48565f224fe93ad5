/*
 * Edits one object in a PropertyGrid and offers toolbar buttons to open, save, revert and refresh
 * it. Open, save and revert do no work of their own: they raise events whose handlers receive the
 * edited object by reference and may replace it, and the object handed back goes into the grid.
 * Each of those three buttons is enabled only while a handler for its event is attached.
 * TweakFlags decides whether open and save first ask for a file name.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	public class TweakCtrl : System.Windows.Forms.UserControl
	{
		public delegate void EventHandler( TweakCtrl tweaker, ref object tweakee );
		public delegate void FileEventHandler( TweakCtrl tweaker, ref object tweakee, string strFileName );

		[Flags]
		public enum Flags
		{
			PromptForFileNameOnSave		= 0x01,
			PromptForFileNameOnLoad		= 0x02,
			PromptForFileName			= PromptForFileNameOnSave | PromptForFileNameOnLoad,
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBar toolbar;
		private System.Windows.Forms.ToolBarButton tbtnSave;
		private System.Windows.Forms.PropertyGrid props;
		private System.Windows.Forms.ImageList images;
		private System.Windows.Forms.ToolBarButton tbtnOpen;
		private System.Windows.Forms.ToolBarButton tbtnSep1;
		private System.Windows.Forms.ToolBarButton tbtnRevert;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.ToolBarButton tbtnRefresh;
		/// <summary>
		/// By default both loading and saving prompt for a file name.
		/// </summary>
		private Flags tweakFlags = Flags.PromptForFileName;
		private EventHandler evOnRevertObject  = null;
		private FileEventHandler evOnSaveObject = null;
		private FileEventHandler evOnLoadObject = null;

		public TweakCtrl()
		{
			// This call is required by the Windows.Forms Designer.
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
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TweakCtrl));
			this.toolbar = new System.Windows.Forms.ToolBar();
			this.tbtnOpen = new System.Windows.Forms.ToolBarButton();
			this.tbtnSave = new System.Windows.Forms.ToolBarButton();
			this.tbtnSep1 = new System.Windows.Forms.ToolBarButton();
			this.tbtnRevert = new System.Windows.Forms.ToolBarButton();
			this.images = new System.Windows.Forms.ImageList(this.components);
			this.props = new System.Windows.Forms.PropertyGrid();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.tbtnRefresh = new System.Windows.Forms.ToolBarButton();
			this.SuspendLayout();
			// 
			// toolbar
			// 
			this.toolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tbtnOpen,
																					   this.tbtnSave,
																					   this.tbtnSep1,
																					   this.tbtnRevert,
																					   this.tbtnRefresh});
			this.toolbar.DropDownArrows = true;
			this.toolbar.ImageList = this.images;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.Name = "toolbar";
			this.toolbar.ShowToolTips = true;
			this.toolbar.Size = new System.Drawing.Size(248, 28);
			this.toolbar.TabIndex = 0;
			this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
			// 
			// tbtnOpen
			// 
			this.tbtnOpen.ImageIndex = 0;
			this.tbtnOpen.ToolTipText = "Open a settings file";
			// 
			// tbtnSave
			// 
			this.tbtnSave.ImageIndex = 1;
			this.tbtnSave.ToolTipText = "Save current settings";
			// 
			// tbtnSep1
			// 
			this.tbtnSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbtnRevert
			// 
			this.tbtnRevert.ImageIndex = 3;
			this.tbtnRevert.ToolTipText = "Repopulate settings from source";
			// 
			// images
			// 
			this.images.ImageSize = new System.Drawing.Size(16, 16);
			this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
			this.images.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// props
			// 
			this.props.CommandsVisibleIfAvailable = true;
			this.props.Dock = System.Windows.Forms.DockStyle.Fill;
			this.props.LargeButtons = false;
			this.props.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.props.Location = new System.Drawing.Point(0, 28);
			this.props.Name = "props";
			this.props.Size = new System.Drawing.Size(248, 276);
			this.props.TabIndex = 1;
			this.props.Text = "Object";
			this.props.ViewBackColor = System.Drawing.SystemColors.Window;
			this.props.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "xml";
			this.openFileDialog.Filter = "XML files|*.xml|All files|*.*";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "xml";
			this.saveFileDialog.Filter = "XML files|*.xml|All files|*.*";
			// 
			// tbtnRefresh
			// 
			this.tbtnRefresh.ImageIndex = 2;
			this.tbtnRefresh.ToolTipText = "Refresh settings from object";
			// 
			// TweakCtrl
			// 
			this.Controls.Add(this.props);
			this.Controls.Add(this.toolbar);
			this.Name = "TweakCtrl";
			this.Size = new System.Drawing.Size(248, 304);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		public object TweakObject
		{
			get { return props.SelectedObject; }
			set { props.SelectedObject = value; }
		}

		public Flags TweakFlags
		{
			get { return tweakFlags; }
			set { tweakFlags = value; }
		}

		/// <summary>
		/// These custom accessors recompute the button states on every subscribe and unsubscribe.
		/// </summary>
		public event EventHandler OnRevertObject
		{
			add { evOnRevertObject += value; UpdateToolBarButtons(); }
			remove { evOnRevertObject -= value; UpdateToolBarButtons(); }
		}

		public event FileEventHandler OnSaveObject
		{
			add { evOnSaveObject += value; UpdateToolBarButtons(); }
			remove { evOnSaveObject -= value; UpdateToolBarButtons(); }
		}

		public event FileEventHandler OnLoadObject
		{
			add { evOnLoadObject += value; UpdateToolBarButtons(); }
			remove { evOnLoadObject -= value; UpdateToolBarButtons(); }
		}

		/// <summary>
		/// The object is copied to a local because a property cannot be passed by ref; whatever the
		/// handler leaves there, null included, becomes the grid's object.
		/// </summary>
		private void FireOnRevertObject()
		{
			if( evOnRevertObject != null )
			{
				object tweakee = TweakObject;
				evOnRevertObject( this, ref tweakee );
				TweakObject = tweakee;
			}
		}

		private void FireOnSaveObject( string strFilename )
		{
			if( evOnSaveObject != null )
			{
				object tweakee = TweakObject;
				evOnSaveObject( this, ref tweakee, strFilename );
				TweakObject = tweakee;
			}
		}

		private void FireOnLoadObject( string strFilename )
		{
			if( evOnLoadObject != null )
			{
				object tweakee = TweakObject;
				evOnLoadObject( this, ref tweakee, strFilename );
				TweakObject = tweakee;
			}
		}

		private void UpdateToolBarButtons()
		{
			tbtnOpen.Enabled = evOnLoadObject != null;
			tbtnSave.Enabled = evOnSaveObject != null;
			tbtnRevert.Enabled = evOnRevertObject != null;
		}

		/// <summary>
		/// Clearing and then reassigning the object makes the grid rebuild its rows, so values
		/// changed outside the grid show up.
		/// </summary>
		public void RefreshObject()
		{
			object o = TweakObject;
			TweakObject = null;
			TweakObject = o;
		}

		public void RevertObject()
		{
			FireOnRevertObject();
			// The object is reassigned even when no revert handler is attached, so the grid still
			// redisplays it.
			TweakObject = TweakObject;
		}

		public void LoadObject()
		{
			// With the prompt bit cleared the dialog is skipped, and the handler gets whatever
			// FileName the dialog currently holds.
			if( ( tweakFlags & Flags.PromptForFileNameOnLoad ) == 0 || openFileDialog.ShowDialog( this ) == DialogResult.OK )
				FireOnLoadObject( openFileDialog.FileName );
		}

		public void SaveObject()
		{
			if( ( tweakFlags & Flags.PromptForFileNameOnSave ) == 0 || saveFileDialog.ShowDialog( this ) == DialogResult.OK )
				FireOnSaveObject( saveFileDialog.FileName );
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Buttons are also set here, so they start disabled when no handler has been attached.
			UpdateToolBarButtons();
		}

		/// <summary>
		/// Refresh needs no handler, and UpdateToolBarButtons never disables it.
		/// </summary>
		private void toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if( e.Button == tbtnRevert )
				RevertObject();
			if( e.Button == tbtnSave )
				SaveObject();
			if( e.Button == tbtnOpen )
				LoadObject();
			if( e.Button == tbtnRefresh )
				RefreshObject();
		}
	}
}
