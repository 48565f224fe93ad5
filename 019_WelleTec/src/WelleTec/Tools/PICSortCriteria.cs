namespace WelleTec.Tools
{
	/// <summary>
	/// Keys for sorting the process info list.
	/// </summary>
	public enum PICSortCriteria
	{
		Display		= 0,
		Type		= 1,
		Exe			= 2,
		Publisher	= 3,
		StartOrder	= 4,
		StopOrder	= 5,
		Status		= 6,
	}
}
