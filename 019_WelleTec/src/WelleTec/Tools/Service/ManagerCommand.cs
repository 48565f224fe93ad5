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
		Resume,

		/// <summary>
		/// Custom commands are the service control codes 128 to 255.
		/// </summary>
		FirstCustom = 128,
		LastCustom = 255,
	}
}
