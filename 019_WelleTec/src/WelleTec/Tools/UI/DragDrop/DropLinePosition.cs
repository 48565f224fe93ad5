/*
 * Declares flags for where a drop line may appear; All combines the three into 7.
 */
using System;

namespace WelleTec.Tools.UI.DragDrop
{
	[Flags]
	public enum DropLinePosition
	{
		None		= 0,
		OnNode		= 1,
		AboveNode	= 2,
		BelowNode	= 4,
		All			= OnNode | AboveNode | BelowNode,
	}
}
