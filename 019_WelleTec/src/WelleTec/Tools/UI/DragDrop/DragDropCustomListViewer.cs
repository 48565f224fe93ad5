using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace WelleTec.Tools.UI.DragDrop
{
	/// <summary>
	/// Summary description for ListViewDragDrop.
	/// </summary>
	public abstract class ListViewDragDrop : ListView
	{
		/// <summary>
		/// Holds where the marker was last drawn, so it can be painted over with the back colour.
		/// It starts empty, so the first erase draws nothing.
		/// </summary>
		private DropLineCoords _lastDroplineCoords = DropLineCoords.Empty;

		#region Properties
		/// <summary>
		/// Gets/Sets the coordinates of the last drop line that was rendered to the ListView
		/// </summary>
		private DropLineCoords LastDropLineCoords
		{
			get { return _lastDroplineCoords; }
			set { _lastDroplineCoords = value; }
		}
		#endregion

		#region Abstract Method Definitions
		/// <summary>
		/// Determines if the drop line's position should appear 
		/// on top of the ListViewItem, above it, or below it
		/// </summary>
		public DropLinePosition ComputeDropLinePosition(ListViewItem lviDragOverItem, Point targetPoint)
		{
			// The item is split at half its height, rounded down. With Top 40 and Height 17 the
			// half is 8: Y below 48 gives AboveNode, Y above 48 gives BelowNode, and Y exactly 48
			// stays None. With an even height every row falls on one side. OnNode is never
			// returned here.
			DropLinePosition dlp = DropLinePosition.None;

			//default behavior is to only use half of the listviewitem's height
			//to determine if the mouse is hovering above or below the items 
			//midway mark
			int height = lviDragOverItem.Bounds.Height / 2;
			
			if(targetPoint.Y < (lviDragOverItem.Bounds.Top + height))
			{
				dlp = DropLinePosition.AboveNode;
			}
			else if (targetPoint.Y > lviDragOverItem.Bounds.Bottom- height -1)
			{
				dlp = DropLinePosition.BelowNode;
			}

			return dlp;
		}
		/// <summary>
		/// Performs the actual reorder, after you have determined the
		/// dragdrop moveitem, dragdrop position, and the dragdrop target
		/// </summary>
		protected abstract void DropOn(ListViewItem lviDroppedOn, ListViewItem lviDropped, DropLinePosition dlp);

		/// <summary>
		/// Prevents non-desired items from being recognized as items to be dragged
		/// </summary>
		protected abstract bool ItemCanBeDrug(ListViewItem selectedItem);

		/// <summary>
		/// Prevents non-desired items from being recognized as able
		/// to accept drag drops onto them.
		/// </summary>
		protected abstract bool ItemCanBeDrugOver(ListViewItem lviDragOverItem);

		/// <summary>
		/// Controls what items are valid drop targets
		/// </summary>
		protected abstract bool ItemCanBeDroppedOn(ListViewItem lviDroppedOn);
		#endregion

		#region Event Overrides
		public ListViewDragDrop()
		{
			// Single selection makes the dragged item the only selected one, which OnItemDrag
			// relies on. AllowDrop is needed for the drag events below to be raised at all.
			this.MultiSelect = false;
			this.AllowDrop = true;
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver (drgevent);

			//the next line is valid for a normal Control, PointToClient()
			Point clientPoint = this.PointToClient( new Point(drgevent.X, drgevent.Y));
			// GetItemAt returns null over empty space past the last item, which takes the else
			// branch and removes the marker.
			ListViewItem lviDragOverItem = this.GetItemAt(clientPoint.X, clientPoint.Y);

			if (lviDragOverItem != null && this.ItemCanBeDrugOver(lviDragOverItem))
			{
				// While over an accepted item only Move is shown, even though the drag also allows
				// Copy.
				drgevent.Effect = DragDropEffects.Move;
				// Only Above and Below draw; None leaves the marker from the previous call in
				// place.
				DropLinePosition dlp = this.ComputeDropLinePosition(lviDragOverItem, clientPoint);
				switch (dlp)
				{
					case DropLinePosition.AboveNode:
					case DropLinePosition.BelowNode:
						this.DrawDropLine(lviDragOverItem, dlp);
						break;
				}
			}
			else
			{
				drgevent.Effect = DragDropEffects.None;
				this.EraseDropLine();
			}
		}
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop (drgevent);
			// The marker is removed before the target is hit-tested, so it is gone after every
			// drop, accepted or not.
			this.EraseDropLine();

			//the next line is valid for a normal Control, PointToClient()
			Point clientPoint = this.PointToClient( new Point(drgevent.X, drgevent.Y));
			ListViewItem lviDroppedOn = this.GetItemAt(clientPoint.X, clientPoint.Y);

			// This matches the item passed to DoDragDrop in OnItemDrag. Data from another source
			// yields null, and DropOn is then called with a null dropped item. Nothing stops the
			// target and the dropped item from being the same item.
			ListViewItem lviDropped = (ListViewItem)drgevent.Data.GetData(typeof(ListViewItem));

			// Only the target is checked on drop; ItemCanBeDrugOver is not consulted again.
			if (lviDroppedOn != null && this.ItemCanBeDroppedOn(lviDroppedOn))
			{		
				DropLinePosition dlp = this.ComputeDropLinePosition(lviDroppedOn, clientPoint);
				switch (dlp)
				{
					case DropLinePosition.OnNode:
					case DropLinePosition.AboveNode:
					case DropLinePosition.BelowNode:
						//This is where you reorder the ListViewItems however 
						//you want to, moveitemIndex to be the itemDroppedIndex
						this.DropOn(lviDroppedOn, lviDropped, dlp);
						break;
				}
			}
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter (drgevent);
			// Whatever the source allows is accepted on entry; OnDragOver narrows it to Move or
			// None once the mouse moves.
			drgevent.Effect = drgevent.AllowedEffect;
		}
		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave (e);
			this.EraseDropLine();
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag (e);
			// With MultiSelect off, SelectedItems[0] is the only selection. The check reads it,
			// while e.Item is what gets dragged. Only the left button starts a drag.
			if(e.Button == MouseButtons.Left 
				&& this.SelectedItems.Count > 0 
				&& ItemCanBeDrug(this.SelectedItems[0]) )
			{
				this.DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move);
			}
		}
		#endregion

		#region DropLine Methods
		public void EraseDropLine()
		{
			// The coordinates are not cleared after erasing, so repeated calls repaint the same
			// spot.
			if (!LastDropLineCoords.IsEmpty())
			{
				this.RenderDropLine(this.BackColor, LastDropLineCoords);
			}
		}
		public void DrawDropLine(ListViewItem lviDragOverItem, DropLinePosition dlp)
		{	
			//Erase previous DropLine, if one was rendered earlier
			this.EraseDropLine();

			//store these values in a member so that when you need to erase 
			//the dropline, you don't have to recalculate what was erased
			LastDropLineCoords.LeftEdge = lviDragOverItem.Bounds.Left - 4;
			// The line starts 4 pixels left of the item and ends 4 pixels short of the display
			// rectangle's right edge.
			LastDropLineCoords.RightEdge = DisplayRectangle.Right-4;

			// Any position other than AboveNode, including None, puts the line on the item's
			// bottom edge.
			if (dlp == DropLinePosition.AboveNode)
			{
				LastDropLineCoords.LineVPosition = lviDragOverItem.Bounds.Top;
			}
			else
			{
				LastDropLineCoords.LineVPosition = lviDragOverItem.Bounds.Bottom;
			}
			this.RenderDropLine(Color.Black, LastDropLineCoords);
		}
		/// <summary>
		/// Renders a line the width of the ListView, at the indictated 
		/// Vertical position, colored the color specified
		/// </summary>
		private void RenderDropLine(Color color, DropLineCoords dlc)
		{
			//this is needed to draw the line in C#
			Pen p = new Pen(color, 2.0F);
	
			//must use a graphics object to draw on controls in C#
			Graphics g = this.CreateGraphics();

			//Draw the five lines that make up the dropline,
			// - the long horizontal line
			g.DrawLine(p, new Point(dlc.LeftEdge, dlc.LineVPosition), 
				new Point(dlc.RightEdge, dlc.LineVPosition));

			// - left corner of C, narrow line must have width 1
			p.Width = 1f;
			// Each end cap runs from 3 above the line to 2 below it; with the line at 48 that is
			// 45 to 50. Drawing through CreateGraphics is not kept by the control, so a repaint
			// removes the marker, and erasing means overdrawing it with BackColor.
			g.DrawLine(p, new Point(dlc.LeftEdge, dlc.LineVPosition - 3), 
				new Point(dlc.LeftEdge, dlc.LineVPosition + 2));

			// - this is the section that gives the c the classic
			// LeftEdge.RightEdge look
			g.DrawLine(p, new Point(dlc.LeftEdge+1, dlc.LineVPosition - 2), 
				new Point(dlc.LeftEdge+1, dlc.LineVPosition + 1));

			// - right corner of C, narrow line must have width 1
			g.DrawLine(p, new Point(dlc.RightEdge, dlc.LineVPosition - 3), 
				new Point(dlc.RightEdge, dlc.LineVPosition + 2));

			// - this is the section that gives the c the classic
			// LeftEdge.RightEdge look
			g.DrawLine(p, new Point(dlc.RightEdge-1, dlc.LineVPosition - 2), 
				new Point(dlc.RightEdge-1 , dlc.LineVPosition + 1));

			g.Dispose();
			p.Dispose();
		}
		#endregion
	} // class
}


namespace WelleTec.Tools.UI.DragDrop
{
	/// <summary>
	/// An instantiable class definition for people who want to 
	/// use a drag drop listview but do not want to have to override
	/// abstract methods for the ListViewDragDrop class.
	/// 
	/// IMPORTANT!!!: This class actually won't do much unless you override
	/// some of its methods.  It is meant only as a basic class definition
	/// that you can use during the prototype stage of your application.
	/// 
	/// When your application design is complete, you should define your own 
	/// class that inherits from ListViewDragDrop and override its abstract
	/// methods to define functionality specific to your application
	/// </summary>
	public class ListViewDragDropInstantiable : ListViewDragDrop
	{
		protected override void DropOn(ListViewItem lviDroppedOn, ListViewItem lviDropped, DropLinePosition dlp)
		{
			//do nothing
		}


		/// <summary>
		/// Because this returns false, OnItemDrag never starts a drag. With the other two
		/// predicates also false, every drop target is refused.
		/// </summary>
		protected override bool ItemCanBeDrug(ListViewItem selectedItem)
		{
			//do nothing
			return false;
		}

		protected override bool ItemCanBeDrugOver(ListViewItem lviDragOverItem)
		{
			//do nothing
			return false;
		}

		protected override bool ItemCanBeDroppedOn(ListViewItem lviDroppedOn)
		{
			//do nothing
			return false;
		}
	} // class
} // namespace
