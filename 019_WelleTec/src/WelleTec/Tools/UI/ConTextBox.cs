/*
 * Shows read-only rich text and colours it with regex rules, listing matched lines for navigation
 * in a side NavBar. Setting Text runs the rules through several steps. First the RTF colour table
 * is rebuilt from every rule's styles. Then each rule's regex runs over the RTF markup itself, and
 * every captured group is replaced by the rule's ProcessGroup output. Last, the result is scanned
 * for \par and {\cf n} to map coloured runs to lines and add NavBar entries. Choosing a NavBar
 * entry selects that line in the text box.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using WelleTec.Tools.TypeEditors;
using System.Text.RegularExpressions;
using System.Drawing;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.UI
{
	public class ConTextBox : UserControl
	{
		#region Properties

		/// <summary>
		/// Every assignment re-applies all rules, so the rules must be in place before text is set.
		/// </summary>
		public override string Text
		{
			get { return textBox.Text; }
			set 
			{
				textBox.Text = value;
				RunRulesInternal();
			}
		}

		[Editor(typeof(CollectionTypeEditor<ConTextBoxRule>), typeof(System.Drawing.Design.UITypeEditor))]
		public List<ConTextBoxRule> Rules { get { return rules; } set { rules = value; } }
		private List<ConTextBoxRule> rules = new List<ConTextBoxRule>();

		/// <summary>
		/// colorTable[n - 1] holds the colour of RTF colour index n, matching each style's
		/// colorTableIndex.
		/// </summary>
		private List<Color> colorTable = new List<Color>();

		public override Color ForeColor
		{
			get
			{
				return textBox.ForeColor;
			}
			set
			{
				// Sets both the UserControl and the inner text box; the getter reads only the
				// inner box.
				base.ForeColor = textBox.ForeColor = value;
			}
		}

		public bool WordWrap
		{
			get { return textBox.WordWrap; }
			set { textBox.WordWrap = value; }
		}

		#endregion Properties 

		#region Constructors

		public ConTextBox()
		{
			InitializeComponent();
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Numbering starts at 1 because RTF colour index 0 is the default entry left by the
		/// leading ";". For example, two rules with two styles and one style get indices 1, 2 and
		/// 3.
		/// </summary>
		private string CreateUpdateColorTable(string rtf)
		{
			colorTable.Clear();
			int num = 1;
			StringBuilder sbColorTable = new StringBuilder();
			foreach (ConTextBoxRule rule in rules)
			{
				foreach (ConTextBoxStyle style in rule.Styles)
				{
					sbColorTable.AppendFormat("\\red{0}\\green{1}\\blue{2};", style.Color.R, style.Color.G, style.Color.B);
					style.colorTableIndex = num++;
					colorTable.Add(style.Color);
				}
			}
			// If a colour table exists, the text from "colortbl;" up to the next closing brace is
			// replaced by the entries built above.
			int index = rtf.IndexOf("colortbl;");
			if (index != -1)
			{
				int indexEnd = rtf.IndexOf('}', index);
				rtf = rtf.Remove(index, indexEnd - index);
				rtf = rtf.Insert(index, "colortbl;" + sbColorTable.ToString() + "}\\cf");
			}
			else
			{
				// With no colour table, a new table group is inserted before the first '{' that
				// follows the \rtf header.
				int index2 = rtf.IndexOf("\\rtf");
				int insertAfter = rtf.IndexOf('{', index2);
				if (insertAfter == -1)
					insertAfter = rtf.IndexOf('}', index2) - 1;
				rtf = rtf.Insert(insertAfter, @"{\colortbl ;" + sbColorTable.ToString() + "}");
			}
			return rtf;
		}

		/// <summary>
		/// Pairs a capture with its group's style, so captures from all groups can be sorted by
		/// position.
		/// </summary>
		private class ConCapture
		{
			public Capture Capture;
			public ConTextBoxStyle Style;

			public ConCapture(Capture capture, ConTextBoxStyle style)
			{
				Capture = capture;
				Style = style;
			}
		}

		private void RunRulesInternal()
		{
			StringBuilder sb = new StringBuilder(CreateUpdateColorTable(textBox.Rtf));
			foreach (ConTextBoxRule rule in rules)
			{
				// Multiline lets ^ and $ match at each line of the RTF string. Patterns therefore
				// see RTF markup, not plain text.
				Regex regex = new Regex(rule.Expression, RegexOptions.Multiline);
				// Match indices refer to the string before any edits made in this pass, so offset
				// accumulates each replacement's length change. For example, "abc" (3 characters)
				// becoming "{\cf1 abc}" (10 characters) shifts later captures by 7.
				int offset = 0;
				foreach (Match match in regex.Matches(sb.ToString()))
				{
					int styleIndex = 0;
					// With no capturing groups, the whole match (group 0) gets the first style.
					// Otherwise group 0 is skipped and group k gets style k - 1.
					int groupIndex = match.Groups.Count == 1 ? 0 : 1;
					if (match.Groups.Count - groupIndex > rule.Styles.Count)
						throw new ArgumentException("There must be at least as many styles as there are groups in the Expression member of the ConTextBoxRule.", "Styles");
					// Sorting by start index applies replacements left to right, which the offset
					// arithmetic depends on. Two captures that start at the same index make Add
					// throw ArgumentException.
					SortedList<int, ConCapture> grouping = new SortedList<int, ConCapture>();
					for (; groupIndex < match.Groups.Count; groupIndex++)
					{
						ConTextBoxStyle style = rule.Styles[styleIndex++];
						Group group = match.Groups[groupIndex];
						foreach (Capture capture in group.Captures)
							grouping.Add(capture.Index, new ConCapture(capture, style));
					}
					foreach (ConCapture conCapture in grouping.Values)
					{
						Capture capture = conCapture.Capture;
						sb = sb.Remove(capture.Index + offset, capture.Length);
						string str = rule.ProcessGroup(capture.Value, conCapture.Style);
						sb = sb.Insert(capture.Index + offset, str);
						offset += str.Length - capture.Length;
					}
				}
			}
			string[] lines = textBox.Lines;
			int line = 0;
			for (int i = 0; i < sb.Length; i++)
			{
				// Counts \par control words that are not escaped by a preceding backslash and are
				// followed by a backslash, whitespace or the end of the string. Each one advances
				// the line index into textBox.Lines.
				if ((i < 1 || sb[i - 1] != '\\') &&
					i < sb.Length - "\\par".Length &&
					(i + "\\par".Length == sb.Length || sb[i + "\\par".Length] == '\\' ||
						char.IsWhiteSpace(sb[i + "\\par".Length])) &&
					sb.ToString(i, "\\par".Length) == "\\par")
					line++;
				// Each "{\cf" followed by digits marks a coloured run. The digits give the colour
				// index used to look up the owning rule.
				if (i < sb.Length - "{\\cf".Length && sb.ToString(i, "{\\cf".Length) == "{\\cf")
				{
					int colorIndex = 0;
					i += "{\\cf".Length;
					int numLen = 0;
					while (i + numLen < sb.Length && char.IsDigit(sb[i + numLen])) numLen++;
					if (int.TryParse(sb.ToString(i, numLen), out colorIndex))
					{
						// Index n is stored at n - 1 because numbering starts at 1.
						Color c = colorTable[colorIndex - 1];
						Icon icon = null;
						ConTextBoxRule rule = GetRuleFromColorIndex(colorIndex);
						bool allowNavigation = false;
						if (rule != null)
						{
							allowNavigation = rule.AllowNavigation;
							icon = rule.Icon;
							// A rule's NavColor, when not Color.Empty, overrides the style colour
							// in the NavBar.
							if (rule.NavColor != Color.Empty)
								c = rule.NavColor;
						}
						if (allowNavigation)
							navBar.AddLine(new NavBar.NavLine(line, c, lines[line], rule, icon));
					}
				}
			}
			// The NavBar is given the number of \par marks seen as its line count.
			navBar.NumLines = line;
			textBox.Rtf = sb.ToString();
		}

		private ConTextBoxRule GetRuleFromColorIndex(int colorIndex)
		{
			foreach (ConTextBoxRule rule in rules)
				foreach (ConTextBoxStyle style in rule.Styles)
					if (style.colorTableIndex == colorIndex)
						return rule;
			return null;
		}

		public void RunRules()
		{
			string strTemp = this.Text;
			this.Text = strTemp;
		}

		/// <summary>
		/// Finds the character offset of the target line by adding each earlier line's length plus
		/// one for its line break. For example, with lines "ab" and "cde", target 1 starts at
		/// offset 3 and selects 3 characters.
		/// </summary>
		private void navBar_Navigate(NavBar sender, NavBar.NavigateEventArgs e)
		{
			string[] lines = textBox.Lines;
			int i = 0;
			int pos = 0;
			for (; i < lines.Length; i++)
			{
				if (i >= e.NavLine.Position)
				{
					textBox.SelectionStart = pos;
					textBox.SelectionLength = lines[i].Length;
					textBox.ScrollToCaret();
					return;
				}
				pos += lines[i].Length + 1;
			}
		}

		#endregion Methods 

		#region BaseClass Generated Code 



		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Only the designer container is disposed here; textBox and navBar are child
				// controls of this UserControl.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion
		#region Designer Code

		private System.ComponentModel.IContainer components;
		private RichTextBox textBox;
		private NavBar navBar;

		private void InitializeComponent()
		{
			this.textBox = new System.Windows.Forms.RichTextBox();
			this.navBar = new WelleTec.Tools.UI.NavBar();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox.Location = new System.Drawing.Point(0, 0);
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			this.textBox.ShowSelectionMargin = true;
			this.textBox.Size = new System.Drawing.Size(355, 209);
			this.textBox.TabIndex = 1;
			this.textBox.Text = "This is a test of the Emergency Broadcast\nSystem";
			this.textBox.HideSelection = false;
			//
			// navBar
			// 
			this.navBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.navBar.Location = new System.Drawing.Point(355, 0);
			this.navBar.Name = "navBar";
			this.navBar.Size = new System.Drawing.Size(15, 209);
			this.navBar.TabIndex = 2;
			this.navBar.Navigate += new WelleTec.Tools.UI.NavBar.NavigateEventHandler(this.navBar_Navigate);
			// 
			// ConTextBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.textBox);
			this.Controls.Add(navBar);
			this.Name = "ConTextBox";
			this.Size = new System.Drawing.Size(375, 209);
			this.ResumeLayout(false);
		}

		#endregion Designer Code 
	}
}
