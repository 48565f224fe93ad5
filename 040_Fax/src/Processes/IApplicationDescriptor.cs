/*
 * Process descriptor for an ordinary application, adding the name of its process.
 */
using System.ServiceProcess;

namespace Fax.Processes
{
	public interface IApplicationDescriptor: IProcessDescriptor
	{
		string ProcessName { get; }
	}
}
