/*
 * Builds states from cumulative bit flags; for example Running is 1 | 2 | 16, which equals 19.
 */
using System;

namespace WelleTec.Tools
{
	[CLSCompliant(false)]
	public enum ClusterState : uint
	{
		NotInstalled	= 0,
		_Installed		= 1,
		_Configured		= 2,
		_Running		= 16,

		NotConfigured	= _Installed,
		NotRunning		= _Installed | _Configured,
		Running			= _Installed | _Configured | _Running,
	}
}
