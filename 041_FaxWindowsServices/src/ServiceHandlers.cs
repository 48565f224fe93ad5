using System.ServiceProcess;

namespace Fax.Windows.Services
{
	/// <summary>Called when an asynchronous command of a <see cref="DebugHostController"/> completes.</summary>
	public delegate void CommandCompletionHandler(DebugServiceHost host, ServiceControllerStatus status);

	/// <summary>Called when the status of a <see cref="DebugServiceHost"/> changes.</summary>
	public delegate void DebugServiceHostStatusChangedHandler(DebugServiceHost host);
}
