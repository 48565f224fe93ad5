/*
 * Adds drag-and-drop reordering to a TreeView and draws a black insertion line between nodes while
 * a drag hovers. OnItemDrag starts a drag with the node itself as data. OnDragOver and OnDragDrop
 * find the node under the pointer, ask the subclass's Can* checks, and use ComputeDropLinePosition
 * to pick above, below or onto that node. Payloads that are not TreeNodes go through the Item*
 * overridables, which refuse by default. The single lastDroplineCoords instance remembers the last
 * line drawn so it can be painted over in the background colour before the next line is drawn or
 * when the drag ends.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Fax.WinForms.DragDrop
{
  /// <summary>
  /// Holds the horizontal extent and vertical position of one drop line; -1 in any field marks it
  /// as empty.
  /// </summary>
  public class DropLineCoords
  {
    private int m_iLeftEdge;
    private int m_iRightEdge;
    private int m_iLineVPosition;

    public int LeftEdge
    {
      get { return m_iLeftEdge; }
      set{ m_iLeftEdge = value;}
    }

    public int RightEdge
    {
      get { return m_iRightEdge; }
      set { m_iRightEdge = value;}
    }

    public int LineVPosition
    {
      get { return m_iLineVPosition; }
      set { m_iLineVPosition = value;}
    }


    public DropLineCoords()
    {
      LeftEdge = RightEdge = LineVPosition = -1;
    }

    public DropLineCoords( int leftEdge, int rightEdge, int lineVPosition )
    {
      LeftEdge     = leftEdge;
      RightEdge    = rightEdge;
      LineVPosition= lineVPosition;
    }


    /// <summary>
    /// A single -1 is enough to count as empty, so a half-filled instance is never rendered by
    /// EraseDropLine.
    /// </summary>
    public bool IsEmpty()
    {
      return LeftEdge == -1 || RightEdge == -1 || LineVPosition == -1;
    }

    /// <summary>
    /// Returns a new instance on each call, so a caller that mutates it does not affect any other
    /// caller's copy.
    /// </summary>
    static public DropLineCoords Empty
    {
      get { return new DropLineCoords(); }
    }
  }

  public abstract class TreeViewDragDrop : TreeView
	{
    /// <summary>
    /// Starts empty so the first EraseDropLine paints nothing; DrawDropLine overwrites its fields
    /// in place rather than replacing the object.
    /// </summary>
    private readonly DropLineCoords lastDroplineCoords = DropLineCoords.Empty;

	  protected TreeViewDragDrop()
	  {
	  }

    protected abstract void DropOn( TreeNode tnDroppedOn, TreeNode tnDropped, DropLinePosition dlp );
    protected abstract bool NodeCanBeDrug( TreeNode selectedNode );
    protected abstract bool NodeCanDropIn( TreeNode dragTargetNode );
    protected abstract bool NodeCanBeDrugOver( TreeNode dragTargetNode );
    protected abstract bool NodeCanBeDroppedOn( TreeNode tnDroppedOn );

	  /// <summary>
	  /// Dispatches on the payload type: TreeNode payloads use the abstract node checks, anything
	  /// else uses the Item* overridables, which return false unless a subclass overrides them.
	  /// </summary>
	  protected virtual bool ObjectCanDropIn( DragEventArgs e, TreeNode dragTargetNode )
    {
      if ( e.Data.GetDataPresent( typeof( TreeNode ) ) )
      {
        return NodeCanDropIn( dragTargetNode );
      }
      else
      {
        return ItemCanDropIn( dragTargetNode );
      }
    }

	  protected virtual bool ObjectCanBeDrugOver( DragEventArgs e, TreeNode dragTargetNode )
    {
      if ( e.Data.GetDataPresent( typeof( TreeNode ) ) )
      {
        return NodeCanBeDrugOver( dragTargetNode );
      }
      else
      {
        return ItemCanBeDrugOver( dragTargetNode );
      }
    }

	  protected virtual bool ObjectCanBeDroppedOn( DragEventArgs e, TreeNode tnDroppedOn  )
    {
      if ( e.Data.GetDataPresent( typeof( TreeNode ) ) )
      {
        return NodeCanBeDroppedOn( tnDroppedOn );
      }
      else
      {
        return ItemCanBeDroppedOn( tnDroppedOn );
      }
    }

  #region Message handlers
    protected override void OnDragOver(DragEventArgs drgevent)
    {
	    base.OnDragOver (drgevent);
      // Drag coordinates arrive in screen space, so they are converted to client space before
      // GetNodeAt and ComputeDropLinePosition use them.
      Point pointAtNode = this.PointToClient(new Point(drgevent.X, drgevent.Y));
      TreeNode dragTargetNode = this.GetNodeAt( pointAtNode );
      if ( dragTargetNode != null && ObjectCanBeDrugOver( drgevent, dragTargetNode ) )
      {
        // Bit 8 of KeyState is set while Ctrl is held, so a TreeNode drag moves by default and
        // copies with Ctrl; any other payload always copies.
        drgevent.Effect = (drgevent.Data.GetDataPresent( typeof( TreeNode ) ) && ((drgevent.KeyState & 8) == 0)) ? DragDropEffects.Move : DragDropEffects.Copy;
        // The same canDropIn rule is used again in OnDragDrop, so the zone shown here is the zone
        // the drop receives.
        DropLinePosition dlp = ComputeDropLinePosition( dragTargetNode, pointAtNode, ObjectCanDropIn( drgevent, dragTargetNode ) );
        switch( dlp )
        {
          // Only the three listed positions update the display; any other value leaves the effect
          // set but the line and selection unchanged.
          default:
            return;

          // Highlighting the target through SelectedNode stands in for a drop line when dropping
          // into the node.
          case DropLinePosition.OnNode:
            SelectedNode = dragTargetNode;
            EraseDropLine();
            break;
          case DropLinePosition.AboveNode:
          case DropLinePosition.BelowNode:
            // Clearing the selection stops a highlighted node from suggesting a drop into it while
            // the line shows an insertion.
            SelectedNode = null;
            DrawDropLine( dragTargetNode, dlp );
            break;
        }
      }
      else
      {
        // Refusing the effect here makes the cursor show that no drop is possible, and removes a
        // line left from a previous node.
        drgevent.Effect = DragDropEffects.None;
        EraseDropLine();
        return;
      }
    }

    protected override void OnDragDrop(DragEventArgs drgevent)
    {
	    base.OnDragDrop (drgevent);
      // The line is erased before anything else so it never stays on screen after the drop, even
      // when the drop is refused.
      EraseDropLine();
      Point targetPoint = PointToClient( new Point( drgevent.X, drgevent.Y ) );
      TreeNode tnDroppedOn = GetNodeAt( targetPoint );
      // A drag may carry a TreeNode, a ListViewItem or neither; each non-null payload is handed to
      // its own DropOn overload below.
      TreeNode tnDropped = (TreeNode) drgevent.Data.GetData( typeof( TreeNode ) );
      ListViewItem lviDropped = (ListViewItem) drgevent.Data.GetData( typeof( ListViewItem ) );

      if ( tnDroppedOn != null && ObjectCanBeDroppedOn( drgevent, tnDroppedOn ) )
      {
        DropLinePosition dlp = ComputeDropLinePosition( tnDroppedOn, targetPoint, ObjectCanDropIn( drgevent, tnDroppedOn ) );
        switch( dlp )
        {
          default:
            return;
          case DropLinePosition.OnNode:
          case DropLinePosition.AboveNode:
          case DropLinePosition.BelowNode:
          {
            if ( tnDropped != null )
            {
              DropOn( tnDroppedOn, tnDropped, dlp );
            }
            if ( lviDropped != null )
            {
              DropOn( tnDroppedOn, lviDropped, dlp );
            }
          }

          break;
        }
      }
    }

    protected override void OnDragEnter(DragEventArgs drgevent)
    {
	    base.OnDragEnter (drgevent);
      // Accepts every effect the source offers on entry; OnDragOver narrows it per node as the
      // pointer moves.
      drgevent.Effect = drgevent.AllowedEffect;
    }

    protected override void OnDragLeave( EventArgs e )
    {
	    base.OnDragLeave (e);
      EraseDropLine();
    }

    protected override void OnItemDrag(ItemDragEventArgs e)
    {
	    base.OnItemDrag (e);
      TreeNode tnDragged = e.Item as TreeNode;
      // Only left-button drags of nodes the subclass allows start a drag; right-button drags are
      // ignored.
      if ( e.Button == MouseButtons.Left && tnDragged != null && NodeCanBeDrug( tnDragged ) )
      {
        // Passing the TreeNode itself as the data is what makes GetDataPresent(typeof(TreeNode))
        // true in the drag handlers.
        DoDragDrop( e.Item, DragDropEffects.Move | DragDropEffects.Copy );
      }
    }

    protected override void OnNodeMouseClick( TreeNodeMouseClickEventArgs e )
    {
	    base.OnNodeMouseClick (e);
      // Selects the node on any mouse button, so a right-click acts on the clicked node rather
      // than the previous selection.
      SelectedNode = e.Node;
    }
  #endregion Message handlers

  #region overridables
    protected virtual void DropOn(TreeNode tnDroppedOn, ListViewItem lviDropped, DropLinePosition dlp)
    {
      // do nothing here
    }

    protected virtual bool ItemCanDropIn( TreeNode dragTargetNode )
    {
      return false;
    }

    protected virtual bool ItemCanBeDrugOver( TreeNode dragTargetNode )
    {
      return false;
    }

    protected virtual bool ItemCanBeDroppedOn( TreeNode tnDroppedOn )
    {
      return false;
    }

  #endregion overridables

    public DropLinePosition ComputeDropLinePosition( TreeNode dragTargetNode, Point targetPoint, bool canDropIn )
    {
      // With drop-in allowed the node is split into thirds: for a node with Top 0 and Height 18, Y
      // below 6 is Above, Y above 11 is Below, and 6 to 11 is OnNode.
      int nodeThirdHeight = dragTargetNode.Bounds.Height/3;
      if ( !canDropIn )
      {
        // Without drop-in the split is by halves: for Height 18, Y below 9 is Above and Y above 8
        // is Below, so every row lands above or below.
        nodeThirdHeight = dragTargetNode.Bounds.Height/2;
      }

      // determine the drop line position: above the node, below the node, on the node ?
      DropLinePosition dlp;
      // The extra -1 makes the lower zone exactly nodeThirdHeight rows tall, because Bounds.Bottom
      // is one past the last row of the node.
      if ( targetPoint.Y < dragTargetNode.Bounds.Top + nodeThirdHeight )
      {
        dlp = DropLinePosition.AboveNode;
      }
      else if ( targetPoint.Y > dragTargetNode.Bounds.Bottom - nodeThirdHeight - 1 )
      {
        dlp = DropLinePosition.BelowNode;
      }
      else
      {
        dlp = DropLinePosition.OnNode; // drop into node
      }
      return dlp;
    }


    public void EraseDropLine()
    {
      // Erasing repaints the previous line in BackColor over the same pixels; the stored
      // coordinates are kept afterwards.
      if ( !lastDroplineCoords.IsEmpty() )
      {
        RenderDropLine( BackColor, lastDroplineCoords );
      }
    }

    public void DrawDropLine(TreeNode dragTargetNode, DropLinePosition dlp)
    {
      // Erasing first keeps at most one drop line on screen as the pointer moves between nodes.
      EraseDropLine();
      // The line starts 4 pixels left of the node's text and runs to 4 pixels short of the
      // client's right edge.
      lastDroplineCoords.LeftEdge = dragTargetNode.Bounds.Left  - 4;
      lastDroplineCoords.RightEdge = DisplayRectangle.Right - 4;
      if(dlp == DropLinePosition.AboveNode) 
        lastDroplineCoords.LineVPosition = dragTargetNode.Bounds.Top;
      else 
        lastDroplineCoords.LineVPosition = dragTargetNode.Bounds.Bottom;
      RenderDropLine( Color.Black, lastDroplineCoords );
    }

    #region Helper functions

    private void RenderDropLine( Color color, DropLineCoords dlc )
    {
      Pen p =new Pen( color, 2 );
      // Drawing through CreateGraphics goes straight to the screen, so the line is not redrawn by
      // the control's own painting.
      Graphics g = CreateGraphics();
      //draw left/right line
      g.DrawLine( p, dlc.LeftEdge, dlc.LineVPosition, dlc.RightEdge, dlc.LineVPosition );
      // Draw left/right arrows
      p.Width = 1f;
      // Two 1-pixel vertical strokes at each end, the inner one shorter by a pixel at top and
      // bottom, form small arrowheads around the 2-pixel line.
      g.DrawLine( p, dlc.LeftEdge, dlc.LineVPosition - 3, dlc.LeftEdge, dlc.LineVPosition + 2);
      g.DrawLine( p, dlc.LeftEdge + 1, dlc.LineVPosition - 2, dlc.LeftEdge + 1, dlc.LineVPosition + 1);
      g.DrawLine( p, dlc.RightEdge, dlc.LineVPosition - 3, dlc.RightEdge, dlc.LineVPosition + 2);
      g.DrawLine( p, dlc.RightEdge - 1, dlc.LineVPosition - 2, dlc.RightEdge - 1, dlc.LineVPosition + 1);
      g.Dispose();
      p.Dispose();
    }
    #endregion Helper functions

  }

  #region extra classes

  /// <summary>
  /// Use this class as an instantiable class of TreeViewDragDrop, if there are no extra needs
  /// Returns false on all tests
  /// </summary>
  public class TreeViewDragDropInstantiable : TreeViewDragDrop
  {
    public TreeViewDragDropInstantiable()
    {}

    #region Overridden Abstract functions
    protected override void DropOn( TreeNode tnDroppedOn, TreeNode tnDropped, DropLinePosition dlp )
    {}
    /// <summary>
    /// Because no node can be dragged, OnItemDrag never starts a drag from this tree.
    /// </summary>
    protected override bool NodeCanBeDrug( TreeNode selectedNode )
    {
      return false;
    }
    protected override bool NodeCanDropIn( TreeNode dragTargetNode )
    {
      return false;
    }
    protected override bool NodeCanBeDrugOver( TreeNode dragTargetNode )
    {
      return false;
    }
    protected override bool NodeCanBeDroppedOn( TreeNode tnDroppedOn )
    {
      return false;
    }
    #endregion Overridden Abstract functions

  }//TreeViewDragDropInstantiable

  #endregion extra classes

}
