/*
 * Process descriptor for a Windows service, adding its service name, default start mode and the
 * services it depends on.
 */
using System.Collections.Generic;
using System.ServiceProcess;

namespace Fax.Processes
{
	public interface IServiceDescriptor: IProcessDescriptor
	{
		string ServiceName { get; }
		ServiceStartMode DefaultStartMode { get; }
		IEnumerable<string> ServicesDependedOn { get; }
	}
}
