/*
 * Describes one highlighting rule for ConTextBox: a regex, one style per capturing group, and
 * navigation options (icon, NavColor, AllowNavigation). ProcessGroup wraps a captured piece in an
 * RTF group that uses the style's colour-table index and optional bold. Static presets cover
 * compiler error, warning and summary lines, and simple XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using WelleTec.Tools.TypeEditors;
using WelleTec.Tools.Properties;

namespace WelleTec.Tools.UI
{
	public class ConTextBoxRule
	{
		#region Properties

		/// <summary>
		/// Runs with RegexOptions.Multiline over the RTF text, not over the plain text.
		/// </summary>
		public string Expression
		{
			get { return expression; }
			set { expression = value; }
		}
		private string expression;

		/// <summary>
		/// Must have at least as many entries as the expression has capturing groups; otherwise
		/// ConTextBox throws when applying the rule.
		/// </summary>
		[Editor(typeof(CollectionTypeEditor<ConTextBoxStyle>), typeof(System.Drawing.Design.UITypeEditor))]
		public List<ConTextBoxStyle> Styles
		{
			get { return styles; }
			set { styles = value; }
		}
		private List<ConTextBoxStyle> styles;

		public Icon Icon
		{
			get { return icon; }
			set { icon = value; }
		}
		private Icon icon;

		/// <summary>
		/// Color.Empty means the NavBar uses the colour of the matched style.
		/// </summary>
		public Color NavColor
		{
			get { return navColor; }
			set { navColor = value; }
		}
		private Color navColor;

		public bool AllowNavigation
		{
			get { return allowNavigation; }
			set { allowNavigation = value; }
		}
		private bool allowNavigation;

		#endregion Properties 

		#region Constructors

		/// <summary>
		/// Defaults to navigation on, no NavColor and no icon.
		/// </summary>
		public ConTextBoxRule(string expression, params ConTextBoxStyle[] styles)
			: this(expression, Color.Empty, styles)
		{ }

		public ConTextBoxRule(string expression, bool allowNavigation, params ConTextBoxStyle[] styles)
			: this(expression, Color.Empty, styles)
		{
			// Overrides the true value set by the chained constructor.
			this.allowNavigation = allowNavigation;
		}

		public ConTextBoxRule(string expression, Color navColor, params ConTextBoxStyle[] styles) :
			this(expression, navColor, null, styles)
		{ }

		public ConTextBoxRule(string expression, Color navColor, Icon icon, params ConTextBoxStyle[] styles)
		{
			this.expression = expression;
			this.navColor = navColor;
			this.icon = icon;
			// The styles are copied into a new list, so later changes to the array do not affect
			// the rule.
			this.styles = new List<ConTextBoxStyle>(styles);
			this.allowNavigation = true;
		}

		/// <summary>
		/// Leaves the expression null, navigation off, and an empty style list.
		/// </summary>
		private ConTextBoxRule()
		{
			styles = new List<ConTextBoxStyle>();
		}

		#endregion Constructors

		#region Methods

		public virtual void Process(string wholeMatch)
		{ }

		public virtual string ProcessGroup(string matchPart, ConTextBoxStyle partStyle)
		{
			// The style's colorTableIndex must already be set by ConTextBox. For example, index 2,
			// bold, "error" gives "{\cf2\b error}", where the space ends the control words.
			return String.Format(@"{{\cf{0}{1} {2}}}", partStyle.colorTableIndex, partStyle.Bold ? @"\b" : string.Empty, matchPart);
		}

		#endregion Methods

		#region Statics

		/// <summary>
		/// Group 1 (location and ": error") is red, and group 2 (the message) is bold red.
		/// </summary>
		public static ConTextBoxRule CSharpErrorRule = new ConTextBoxRule(@"(^.+\(\d+(?:,\d+\)?)\: error) (.*)$", Color.Red, Properties.Resources.Error,
			new ConTextBoxStyle(Color.Red),
			new ConTextBoxStyle(Color.Red, true));

		public static ConTextBoxRule CSharpWarningRule = new ConTextBoxRule(@"(^.+\(\d+,\d+\)\: warning) (.*)$", Color.Orange, Properties.Resources.Warning,
			new ConTextBoxStyle(Color.DarkOrange),
			new ConTextBoxStyle(Color.Orange, true));

		/// <summary>
		/// Has no groups, so the whole line gets the single style; navigation stays on, with no
		/// icon.
		/// </summary>
		public static ConTextBoxRule SuccessfulCSharpCompileSummationRule = new ConTextBoxRule(@"^.+ \-\- 0 errors?\, \d+ warning.*$",
			new ConTextBoxStyle(Color.DarkBlue, false));

		public static ConTextBoxRule FailedCSharpCompileSummationRule = new ConTextBoxRule(@"^.+ \-\- [^0]\d* errors?\, \d+ warning.*$", Color.Red, Properties.Resources.Error,
			new ConTextBoxStyle(Color.Red, false));

		public static ConTextBoxRule SuccessfulSolutionSummationRule = new ConTextBoxRule(@"^.+ Build\: (\d+ succeeded)[a-zA-Z\- ]*\, (0 failed)", Color.Green, Properties.Resources.Good,
			new ConTextBoxStyle(Color.DarkBlue, false),
			new ConTextBoxStyle(Color.DarkGreen, false));

		public static ConTextBoxRule FailedSolutionSummationRule = new ConTextBoxRule(@"^.+ Build\: (\d+ succeeded)[a-zA-Z\- ]*\, ([^0]\d* failed)", Color.Red, Properties.Resources.Error_Shield,
			new ConTextBoxStyle(Color.DarkBlue, false),
			new ConTextBoxStyle(Color.Red, true));

		/// <summary>
		/// Five groups style the tag opener, name, attribute name, attribute value and closer;
		/// navigation is off.
		/// </summary>
		public static ConTextBoxRule SimpleXmlRule = new ConTextBoxRule(@"(\<\/?)([A-z0-9_]*)(?:\s+([A-z0-9_]+)\=\""?([^\""]*)\""?)*(\/?\>)", false,
			new ConTextBoxStyle(Color.Blue),
			new ConTextBoxStyle(Color.Red),
			new ConTextBoxStyle(Color.OrangeRed),
			new ConTextBoxStyle(Color.Blue),
			new ConTextBoxStyle(Color.Blue));

		#endregion Statics
	}
}
