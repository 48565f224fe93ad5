using System.IO;

namespace Fax.Processes
{
	/// <summary>
	/// Starts, stops and checks one instance of a process described by an <see cref="IProcessDescriptor"/>.
	/// </summary>
	public abstract class ProcessController
	{
		private readonly IProcessDescriptor processDescriptor;
		private readonly string rootFolder;

		/// <param name="descriptor">Describes the process.</param>
		/// <param name="rootFolder">The installation folder that relative executable paths are resolved against.</param>
		protected ProcessController(IProcessDescriptor descriptor, string rootFolder)
		{
			this.processDescriptor = descriptor;
			this.rootFolder = rootFolder;
		}

		/// <summary>The installation folder that relative executable paths are resolved against.</summary>
		public string RootFolder
		{
			get { return this.rootFolder; }
		}

		/// <summary>The full path of the executable: the descriptor's path resolved against <see cref="RootFolder"/>.</summary>
		public string ExecutableFullPath
		{
			get { return Path.Combine(this.rootFolder ?? string.Empty, this.processDescriptor.ExecutablePath); }
		}

		/// <summary>The current status of the process.</summary>
		public ProcessStatus Status
		{
			get { return this.OnCheckStatus(); }
		}

		public void Start()
		{
			this.OnStart();
		}

		public void Stop()
		{
			this.OnStop();
		}

		protected abstract void OnStart();

		protected abstract void OnStop();

		protected abstract ProcessStatus OnCheckStatus();
	}
}
