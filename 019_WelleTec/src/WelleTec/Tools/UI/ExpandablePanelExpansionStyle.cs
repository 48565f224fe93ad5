namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Specifies a style for an <see cref="ExpandablePanel.Expanded"/> trigger.
	/// </summary>
	public enum ExpandablePanelExpansionStyle
	{
		/// <summary>
		/// Specifies that the panel will not be automatically expanded.
		/// </summary>
		None = 0,

		/// <summary>
		/// Specifies that the control will use a <see cref="Button"/>
		/// to trigger expansion.
		/// </summary>
		Button = 1,

		/// <summary>
		/// Specifies that the control will use a <see cref="LinkLabel"/>
		/// to trigger expansion.
		/// </summary>
		Link = 2,

		/// <summary>
		/// Specifies that the box will expand when the panel title is clicked.
		/// </summary>
		ClickableText = 3,

		/// <summary>
		/// Specifies that the box will expand whenever the panel image is clicked.
		/// </summary>
		ClickableImage = 4,
	}
}
