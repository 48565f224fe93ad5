/*
 * Holds a colour and bold flag for one regex group. ConTextBox assigns colorTableIndex when it
 * rebuilds the RTF colour table, and ProcessGroup writes that index into the output.
 */
using System.Drawing;
using System.Drawing.Design;

namespace WelleTec.Tools.UI
{
	public class ConTextBoxStyle
	{
		#region Properties

		internal int colorTableIndex;

		public bool Bold
		{
			get { return bold; }
			set { bold = value; }
		}
		private bool bold;

		public Color Color
		{
			get { return color; }
			set { color = value; }
		}
		private Color color;

		#endregion Properties

		#region Constructors

		public ConTextBoxStyle(Color color, bool bold)
		{
			this.Color = color;
			this.Bold = bold;
		}

		public ConTextBoxStyle(Color color) : this(color, false)
		{ }

		private ConTextBoxStyle()
		{ }

		#endregion Constructors
	}
}
