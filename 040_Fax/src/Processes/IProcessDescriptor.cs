/*
 * Describes a controlled process: its executable and display details, start and stop ordering and
 * timeouts, and a factory for its controllers under a root folder.
 */
using System;

namespace Fax.Processes
{
	public interface IProcessDescriptor
	{
		string ExecutablePath { get; }
		string Name { get; }
		string Description { get; }
		string Publisher { get; }
		int StartOrder { get; }
		int StopOrder { get; }
		TimeSpan StartTimeout { get; }
		TimeSpan StopTimeout { get; }
		ProcessControllerCollection GetControllers(string rootFolder, bool createEmptyControllerIfNecessary);
	}
}
