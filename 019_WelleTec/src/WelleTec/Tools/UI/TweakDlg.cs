/*
 * A tool window that shows one TweakCtrl per tab, so several objects can be edited side by side,
 * and that can follow its owner form. Changing TweakFlags or Owner calls UpdateSizePosition, which
 * docks the dialog against the owner's left or right edge and can match the owner's height. The
 * owner's move and resize events call UpdateSizePosition again, so the dialog keeps following.
 * Toolbar toggle buttons flip these flags through ToggleFlag and show them through UpdateToolBar.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	public class TweakDlg : System.Windows.Forms.Form
	{
		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBar toolbar;
		private System.Windows.Forms.ToolBarButton tbtnDockLeft;
		private System.Windows.Forms.TabControl tabs;
		private System.Windows.Forms.ImageList images;
		private System.Windows.Forms.ToolBarButton tbtnMakeSameHeight;
		private System.Windows.Forms.ToolBarButton tbtnSep1;
		private System.Windows.Forms.ToolBarButton tbtnDockRight;
		#endregion

		/// <summary>
		/// The dialog starts with no docking and no height matching.
		/// </summary>
		private TweakDlg.Flags tweakFlags = 0;

		[Flags]
		public enum Flags
		{
			DockOwnerLeft	= 0x01,
			DockOwnerRight	= 0x02,
			UseOwnerHeight	= 0x04,
		}

		public TweakDlg()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Flags are set before Owner, so with no owner yet nothing moves; the Owner setter then
		/// does the first positioning.
		/// </summary>
		public TweakDlg( System.Windows.Forms.Form owner, TweakDlg.Flags flags ) : this()
		{
			TweakFlags = flags;
			Owner = owner;
		}

		public TweakDlg.Flags TweakFlags
		{
			get { return tweakFlags; }
			set { tweakFlags = value; UpdateToolBar(); UpdateSizePosition(); }
		}

		new public Form Owner
		{
			get { return base.Owner; }
			set {
				// Handlers come off the previous owner before going onto the new one, so only the
				// current owner drives the dialog's position.
				Form oldOwner = base.Owner;
				if( oldOwner != null )
				{
					oldOwner.SizeChanged -= new EventHandler( owner_SizeLocationChanged );
					oldOwner.LocationChanged -= new EventHandler( owner_SizeLocationChanged );
				}

				base.Owner = value;
				if( value != null )
				{
					value.SizeChanged += new EventHandler( owner_SizeLocationChanged );
					value.LocationChanged += new EventHandler( owner_SizeLocationChanged );
				}

				UpdateSizePosition();
				UpdateToolBar();
			} 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TweakDlg));
			this.toolbar = new System.Windows.Forms.ToolBar();
			this.tbtnDockLeft = new System.Windows.Forms.ToolBarButton();
			this.tbtnDockRight = new System.Windows.Forms.ToolBarButton();
			this.tbtnSep1 = new System.Windows.Forms.ToolBarButton();
			this.tbtnMakeSameHeight = new System.Windows.Forms.ToolBarButton();
			this.images = new System.Windows.Forms.ImageList(this.components);
			this.tabs = new System.Windows.Forms.TabControl();
			this.SuspendLayout();
			// 
			// toolbar
			// 
			this.toolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tbtnDockLeft,
																					   this.tbtnDockRight,
																					   this.tbtnSep1,
																					   this.tbtnMakeSameHeight});
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolbar.DropDownArrows = true;
			this.toolbar.ImageList = this.images;
			this.toolbar.Location = new System.Drawing.Point(0, 238);
			this.toolbar.Name = "toolbar";
			this.toolbar.ShowToolTips = true;
			this.toolbar.Size = new System.Drawing.Size(292, 28);
			this.toolbar.TabIndex = 1;
			this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
			// 
			// tbtnDockLeft
			// 
			this.tbtnDockLeft.ImageIndex = 0;
			this.tbtnDockLeft.Name = "tbtnDockLeft";
			this.tbtnDockLeft.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbtnDockLeft.ToolTipText = "Dock the settings dialog to the left of its owner";
			// 
			// tbtnDockRight
			// 
			this.tbtnDockRight.ImageIndex = 1;
			this.tbtnDockRight.Name = "tbtnDockRight";
			this.tbtnDockRight.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbtnDockRight.ToolTipText = "Dock the settings dialog to the right of its owner";
			// 
			// tbtnSep1
			// 
			this.tbtnSep1.Name = "tbtnSep1";
			this.tbtnSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbtnMakeSameHeight
			// 
			this.tbtnMakeSameHeight.ImageIndex = 2;
			this.tbtnMakeSameHeight.Name = "tbtnMakeSameHeight";
			this.tbtnMakeSameHeight.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbtnMakeSameHeight.ToolTipText = "Keep the settings dialog the same height as its owner";
			// 
			// images
			// 
			this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
			this.images.TransparentColor = System.Drawing.Color.Transparent;
			this.images.Images.SetKeyName(0, "");
			this.images.Images.SetKeyName(1, "");
			this.images.Images.SetKeyName(2, "");
			// 
			// tabs
			// 
			this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabs.Location = new System.Drawing.Point(0, 0);
			this.tabs.Multiline = true;
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(292, 238);
			this.tabs.TabIndex = 2;
			// 
			// TweakDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.tabs);
			this.Controls.Add(this.toolbar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TweakDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Object Settings";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Each object gets its own tab with a fill-docked editor; callers attach load, save and
		/// revert handlers to the returned TweakCtrl.
		/// </summary>
		public TweakCtrl AddObject( object oTweakee, string strTabName )
		{
			TabPage page = new TabPage( strTabName );

			TweakCtrl tweaker = new TweakCtrl();
			tweaker.TweakObject = oTweakee;
			tweaker.Dock = DockStyle.Fill;
			page.Controls.Add( tweaker );

			tabs.TabPages.Add( page );

			return tweaker;
		}

		/// <summary>
		/// Removes the first tab whose editor holds this exact object, compared by reference, and
		/// detaches the object from that editor; nothing happens when no tab matches.
		/// </summary>
		public void RemoveObject( object oTweakee )
		{
			TabPage page = null;
			TweakCtrl tweaker = null;
			foreach( TabPage t in tabs.TabPages )
			{
				foreach( Control c in t.Controls )
				{
					if( c is TweakCtrl )
					{
						tweaker = (TweakCtrl)c;
						if( tweaker.TweakObject == oTweakee )
						{
							page = t;
							break;
						}
					}
				}
				if( page != null )
					break;
			}

			if( page != null )
			{
				tabs.TabPages.Remove( page );
				tweaker.TweakObject = null;
			}
		}

		public void RemoveAllObjects()
		{
			foreach( TabPage t in tabs.TabPages )
				tabs.TabPages.Remove( t );
		}

		public void RefreshObjects()
		{
			foreach( TabPage t in tabs.TabPages )
				foreach( Control c in t.Controls )
					if( c is TweakCtrl )
						((TweakCtrl)c).RefreshObject();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			PrepareForShow();
		}

		/// <summary>
		/// With no owner and a modal show, the dialog is centred on the primary screen's working
		/// area: a 1920 by 1040 area and a 292 by 300 dialog give (814, 370). The height becomes
		/// half the working area unless there is an owner and UseOwnerHeight is set.
		/// </summary>
		public void PrepareForShow()
		{
			// No parent, center within screen
			if( Owner == null && Modal )
				Location = new Point( ( Screen.PrimaryScreen.WorkingArea.Width - Width ) / 2, ( Screen.PrimaryScreen.WorkingArea.Height - Height ) / 2 );
			else
				ShowInTaskbar = false;

			// Set size if no parent or no preference (configurable?)
			if( Owner == null || ( TweakFlags & Flags.UseOwnerHeight ) == 0 )
				Size = new Size( Size.Width, Screen.PrimaryScreen.WorkingArea.Height / 2 );

			UpdateSizePosition();
		}
		public string Caption
		{
			get { return this.Text; }
			set { this.Text = value; }
		}

		/// <summary>
		/// Nothing happens without an owner or without any of the three flags. Example: an owner at
		/// X 500 and width 800 with a dialog 292 wide puts the dialog at X 208 when docked left or
		/// X 1300 when docked right, at the owner's Y; if both bits were set, right would win
		/// because it is applied last.
		/// </summary>
		private void UpdateSizePosition()
		{
			if( Owner != null && ( TweakFlags & ( Flags.DockOwnerLeft | Flags.DockOwnerRight | Flags.UseOwnerHeight ) ) != 0 )
			{
				SuspendLayout();
				if( ( TweakFlags & Flags.UseOwnerHeight ) != 0 )
					Height = Owner.Height;
				if( ( TweakFlags & Flags.DockOwnerLeft ) != 0 )
					Location = new Point( Owner.Location.X - Width, Owner.Location.Y );
				if( ( TweakFlags & Flags.DockOwnerRight ) != 0 )
					Location = new Point( Owner.Location.X + Owner.Width, Owner.Location.Y );
				ResumeLayout();
			}
		}

		private void owner_SizeLocationChanged(object sender, EventArgs e)
		{
			UpdateSizePosition();
		}

		/// <summary>
		/// XOR flips the given bit, then the opposite docking bit is cleared. Example: with
		/// DockOwnerLeft set, toggling DockOwnerRight gives Left|Right, and clearing Left leaves
		/// Right. Each assignment passes through the TweakFlags setter and repositions the dialog.
		/// </summary>
		private void ToggleFlag( Flags dockFlags )
		{
			TweakFlags ^= dockFlags;

			if( ( dockFlags & TweakDlg.Flags.DockOwnerLeft ) != 0 )
				TweakFlags &= ~TweakDlg.Flags.DockOwnerRight;
			if( ( dockFlags & TweakDlg.Flags.DockOwnerRight ) != 0 )
				TweakFlags &= ~TweakDlg.Flags.DockOwnerLeft;

			UpdateToolBar();
		}

		/// <summary>
		/// Buttons show the current flags but stay disabled until an owner exists, because
		/// UpdateSizePosition only acts when there is an owner.
		/// </summary>
		private void UpdateToolBar()
		{
			tbtnDockLeft.Pushed = ( TweakFlags & TweakDlg.Flags.DockOwnerLeft ) != 0;
			tbtnDockRight.Pushed = ( TweakFlags & TweakDlg.Flags.DockOwnerRight ) != 0;
			tbtnMakeSameHeight.Pushed = ( TweakFlags & TweakDlg.Flags.UseOwnerHeight ) != 0;
			tbtnDockLeft.Enabled = Owner != null;
			tbtnDockRight.Enabled = Owner != null;
			tbtnMakeSameHeight.Enabled = Owner != null;
		}

		private void toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if( e.Button == tbtnDockLeft )
				ToggleFlag( TweakDlg.Flags.DockOwnerLeft );
			if( e.Button == tbtnDockRight )
				ToggleFlag( TweakDlg.Flags.DockOwnerRight );
			if( e.Button == tbtnMakeSameHeight )
				ToggleFlag( TweakDlg.Flags.UseOwnerHeight );
		}

	}
}
