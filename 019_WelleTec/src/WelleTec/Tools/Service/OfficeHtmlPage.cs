namespace WelleTec.Tools.Service
{
	/// <summary>
	/// The "Office HTML" tab of the standard service control panel. It holds no settings of its
	/// own, so it loads, saves and validates through the base page.
	/// </summary>
	public class OfficeHtmlPage : ServiceControlPanelPage
	{
		public OfficeHtmlPage()
		{
			this.Name = "OfficeHtmlPage";
			this.PageName = "Office HTML";
		}
	}
}
