using System.ServiceProcess;
using WelleTec.Toolbox.AdministrationApi;

namespace Fax.Processes
{
	/// <summary>
	/// Describes a desktop application, found by its process name.
	/// </summary>
	public interface IApplicationDescriptor: IProcessDescriptor
	{
		string ProcessName { get; }
	}
}
