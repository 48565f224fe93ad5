namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Implicit ordinals from 0. Inserting a member renumbers every later one.
	/// </summary>
	public enum ManagerCommand
	{
		Start,
		Stop,
		Pause,
		Resume
	}
}
