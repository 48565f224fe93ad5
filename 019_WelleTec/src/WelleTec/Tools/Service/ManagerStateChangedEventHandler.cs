/*
 * Signature for handlers told of a Manager state change, given the previous status.
 */
using System.ServiceProcess;

namespace WelleTec.Tools.Service
{
	public delegate void ManagerStateChangedEventHandler(Manager mgr, ServiceControllerStatus stateOld);
}
