/*
 * Shows a TreeView whose nodes can carry three-state check marks, drawn as images, and can pass
 * state down to children and up to ancestors. In tri-state mode the tree uses its built-in image
 * list, and each TriTreeNode keeps its state in ImageIndex: 0 is unchecked, 1 is checked and 2 is
 * partial. A left click on a node image goes through OnMouseDown to TriTreeNode.SetState. When
 * AutomaticallyUpdateNodes is on, SetState copies the value to all descendants and recomputes
 * every ancestor. Each tri-state change raises the tree's AfterCheck event through
 * FireCheckedEvent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace WelleTec.Tools.UI
{
	public class TreeViewTri : System.Windows.Forms.TreeView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private bool bEnableTriState = false;
		private bool bAutoNodeUpdates = false;

		public TreeViewTri()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		public ImageList.ImageCollection Images
		{
			get { return ImageList.Images; }
		}

		[Browsable(true), Category("Behavior"),Description("Whether to display checkboxes next to each node in the tree."),DefaultValue(false)]
		public new bool CheckBoxes
		{
			get { return base.CheckBoxes; }
			set {
				base.CheckBoxes = value;
				if (base.CheckBoxes)
					TriStateCheckBoxes = false;
			}
		}

		[Browsable(true), Category("Behavior"),Description("Whether to display tri-state checkboxes next to each node in the tree."),DefaultValue(false)]
		public bool TriStateCheckBoxes
		{
			get { return bEnableTriState; }
			// Enabling tri-state turns native checkboxes off and makes image 0 (unchecked) the
			// default for nodes; disabling it detaches the image list, so the CheckBoxes and
			// TriStateCheckBoxes setters keep the two modes mutually exclusive.
			set { bEnableTriState = value;
				if( bEnableTriState )
				{
					base.CheckBoxes = false;
					ImageList = imageList;
					ImageIndex = 0;
					SelectedImageIndex = 0;
				}
				else
					ImageList = null;
			}
		}

		[Browsable(true), Category("Behavior"),Description("Whether node state changes will affect parent and child nodes."),DefaultValue(false)]
		public bool AutomaticallyUpdateNodes
		{
			get { return bAutoNodeUpdates; }
			set {
				// Only the change from off to on recomputes anything: each top-level node rebuilds
				// its state bottom-up from its leaves through DoAutoUpdate.
				if( value && ! bAutoNodeUpdates )
				{
					bAutoNodeUpdates = true;
					foreach( TriTreeNode node in Nodes )
						node.DoAutoUpdate();
				}

				bAutoNodeUpdates = value;
			}
		}

		public void ExpandNodesWithCheckedChildren()
		{
			foreach( TriTreeNode node in Nodes )
				node.ExpandForCheckedChildren();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			// A partially checked node counts as checked, so clicking its image clears it; any
			// node that is not a TriTreeNode makes the click throw.
			if( bEnableTriState && e.Button == MouseButtons.Left )
			{
				TreeViewHitTestInfo info = this.HitTest( e.Location );
				if( info.Node != null && info.Location == TreeViewHitTestLocations.Image )
				{
					TriTreeNode node = info.Node as TriTreeNode;
					if( node != null )
						node.SetState( ! node.Checked, false );
					else
						throw new System.ApplicationException( String.Format("TriTreeView contains a non-tristate node, which is not allowed (node text: '{0}').", info.Node.Text) );
				}
			}
		}

		int GetNestLevel( TreeNode node )
		{
			int nLevel = 0;
			while( node.Parent != null )
			{
				node = node.Parent;
				++nLevel;
			}
			return nLevel;
		}

		/// <summary>
		/// Tri-state changes only swap images, so AfterCheck is raised here by hand.
		/// </summary>
		internal void FireCheckedEvent( TriTreeNode node )
		{
			OnAfterCheck( new TreeViewEventArgs( node ) );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeViewTri));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			// 
			// TreeViewTri
			// 
			this.Name = "TreeViewTri";
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.ImageList imageList;
	}

	public class TriTreeNode : TreeNode
	{
		public TriTreeNode() {}
		public TriTreeNode( string strText ) : base( strText ) {}

		public new bool Checked
		{
			get { return IsChecked(); }
			set { SetState( value, false ); }
		}

		public bool PartiallyChecked
		{
			get { return IsPartiallyChecked(); }
			set { if( IsTriStateEnabled() ) SetState( Checked, value ); }
		}

		/// <summary>
		/// Always sets this node itself. Only when automatic updates are on does it then give every
		/// descendant the same checked value, never partial, and recompute each ancestor, nearest
		/// first, from its direct children without recursing into siblings.
		/// </summary>
		public void SetState( bool bChecked, bool bPartial )
		{
			SetOwnState( bChecked, bPartial );
			
			TreeViewTri tree = TreeView as TreeViewTri;
			if( tree != null && tree.TriStateCheckBoxes && tree.AutomaticallyUpdateNodes )
			{
				SetChildStates( bChecked );
				TriTreeNode parentNode = Parent as TriTreeNode;
				while( parentNode != null )
				{
					parentNode.UpdateImpliedState( false );
					parentNode = parentNode.Parent as TriTreeNode;
				}
			}
		}

		public void DoAutoUpdate()
		{
			if( IsTriStateEnabled() )
				UpdateImpliedState( true );
		}

		/// <summary>
		/// Returns true when some leaf in this subtree is checked, and expands every node on the
		/// way to such a leaf; a node with children is judged only by its leaves.
		/// </summary>
		public bool ExpandForCheckedChildren()
		{
			bool bFoundChecked = false;

			if( Nodes.Count > 0 )
			{
				foreach( TriTreeNode node in Nodes )
					bFoundChecked |= node.ExpandForCheckedChildren();

				if( bFoundChecked )
					Expand();
			}
			else
			{
				bFoundChecked = Checked;
			}

			return bFoundChecked;
		}

		/// <summary>
		/// With bRecurse each child is first recomputed from its own children; without it, the
		/// child's stored image index is used as it stands. A leaf just reports its stored state.
		/// </summary>
		int UpdateImpliedState( bool bRecurse )
		{
			if( Nodes.Count > 0 )
			{
				bool bAllChecked = true;
				bool bAllUnchecked = true;
				bool bAnyPartial = false;

				foreach( TriTreeNode node in Nodes )
				{
					int nChildState = bRecurse ? node.UpdateImpliedState( bRecurse ) : node.GetTriState();

					// bAllChecked holds when every child is 0 and bAllUnchecked when every child
					// is 1, so the parent takes the children's common state when they agree and 2
					// otherwise: children 1,1 give 1, children 0,1 give 2, and children 0,2 give
					// 2.
					bAllChecked &= nChildState == 0;
					bAllUnchecked &= nChildState == 1;
					bAnyPartial |= nChildState == 2;
				}

				int nState;
				if( bAnyPartial || ( !bAllUnchecked && !bAllChecked ) )
				{
					nState = 2;
					SetOwnState( true, true );
				}
				else if( bAllUnchecked )
				{
					nState = 1;
					SetOwnState( true, false );
				}
				else
				{
					nState = 0;
					SetOwnState( false, false );
				}

				return nState;
			}
			else
			{
				return GetTriState();
			}
		}

		int GetTriState()
		{
			return ImageIndex;
		}

		void SetChildStates( bool bChecked )
		{
			foreach( TriTreeNode node in Nodes )
			{
				node.SetOwnState( bChecked, false );
				node.SetChildStates( bChecked );
			}
		}

		/// <summary>
		/// Unchecked maps to image 0 whatever bPartial says, and each call raises AfterCheck, so a
		/// subtree update raises one event per node; outside tri-state the native Checked flag is
		/// set instead.
		/// </summary>
		void SetOwnState( bool bChecked, bool bPartial )
		{
			if( IsTriStateEnabled() )
			{
				if( ! bChecked )
				{
					ImageIndex = 0;
					SelectedImageIndex = 0;
				}
				else if( ! bPartial )
				{
					ImageIndex = 1;
					SelectedImageIndex = 1;
				}
				else
				{
					ImageIndex = 2;
					SelectedImageIndex = 2;
				}

				TreeViewTri tree = TreeView as TreeViewTri;
				if( tree != null )
					tree.FireCheckedEvent( this );
			}
			else
			{
				base.Checked = bChecked;
			}
		}

		bool IsPartiallyChecked()
		{
			return IsTriStateEnabled() && ImageIndex == 2;
		}
		
		bool IsChecked()
		{
			if( IsTriStateEnabled() )
				return ImageIndex > 0;
			else
				return base.Checked;
		}

		bool IsTriStateEnabled()
		{
			TreeViewTri tree = TreeView as TreeViewTri;
			return tree != null && tree.TriStateCheckBoxes;
		}
	}
}
