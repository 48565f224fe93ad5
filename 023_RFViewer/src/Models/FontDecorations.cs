/*
 * Bit flags for strike and underline; combined they equal 3.
 */
using System;

namespace RFViewer.Models
{
	[Flags]
	public enum FontDecorations
	{
		None = 0,
		Strikethrough = 1,
		Underline = 2
	}
}
