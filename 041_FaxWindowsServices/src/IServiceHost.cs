namespace Fax.Windows.Services
{
	/// <summary>
	/// What runs a <see cref="ServiceProcess"/>: the service manager (<see cref="ScmServiceHost"/>) or a
	/// debug host (<see cref="DebugServiceHost"/>).
	/// </summary>
	public interface IServiceHost
	{
		/// <summary>Runs the process in this host.</summary>
		void Run(ServiceProcess serviceProcess);

		/// <summary>Asks the host to stop the process.</summary>
		void RequestStop();

		/// <summary>Asks the host for more time to finish a pending start or stop.</summary>
		void RequestAdditionalTime(int milliseconds);
	}
}
