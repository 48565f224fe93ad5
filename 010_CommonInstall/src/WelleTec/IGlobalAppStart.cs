namespace WelleTec
{
	/// <summary>
	/// The entry point class of a program started by <see cref="GlobalAppStart"/>: the launcher
	/// creates the one exported type implementing this and calls its Main.
	/// </summary>
	public interface IGlobalAppStart
	{
		int Main(string[] args);
	}
}
