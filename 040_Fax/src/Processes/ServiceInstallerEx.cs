/*
 * Installs a Windows service and, when failure actions are set, writes them into the service
 * manager's configuration through advapi32. Install runs the base installer first, then
 * SetFailureActions flattens the actions into pairs of type and delay, pins that array, opens the
 * manager and the service, and passes a struct pointing at the array to ChangeServiceConfig2. Any
 * failed call throws Win32Exception, and the finally block still closes the open handles and frees
 * the pin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace Fax.Processes
{
	/// <summary>
	/// A <see cref="ServiceInstaller"/> that also sets the service's failure actions on install.
	/// </summary>
	public class ServiceInstallerEx : ServiceInstaller
	{
		private const int ServiceConfigFailureActions = 2;
		private const int ScManagerAllAccess = 0xF003F;
		private const int ServiceAllAccess = 0xF01FF;

		public ServiceInstallerEx()
		{
			FailureActions = new List<FailureAction>();
		}

		/// <summary>The actions taken on the first, second and later failures.</summary>
		public List<FailureAction> FailureActions { get; set; }

		/// <summary>How long without a failure before the failure count returns to zero.</summary>
		public TimeSpan FailCountResetTime { get; set; }

		public override void Install(IDictionary stateSaver)
		{
			// The base install must run first, so that OpenService can find the service.
			base.Install(stateSaver);
			if (FailureActions != null && FailureActions.Count > 0)
				SetFailureActions();
		}

		private void SetFailureActions()
		{
			// Each action becomes two ints, its type and its delay in milliseconds. For example,
			// an action with Type 1 and a 60-second delay becomes {1, 60000}.
			var actions = FailureActions.SelectMany(a => new[] { (int)a.Type, (int)a.Delay.TotalMilliseconds }).ToArray();
			// The array is pinned so its address stays valid while native code reads it.
			var actionsHandle = GCHandle.Alloc(actions, GCHandleType.Pinned);
			var manager = OpenSCManager(null, null, ScManagerAllAccess);
			var service = IntPtr.Zero;
			try
			{
				if (manager == IntPtr.Zero) throw new Win32Exception();
				service = OpenService(manager, ServiceName, ServiceAllAccess);
				if (service == IntPtr.Zero) throw new Win32Exception();
				// ResetPeriod is in seconds, so a one-day reset gives 86400. RebootMessage and
				// Command stay null.
				var info = new ServiceFailureActions
				{
					ResetPeriod = (int)FailCountResetTime.TotalSeconds,
					ActionCount = FailureActions.Count,
					Actions = actionsHandle.AddrOfPinnedObject(),
				};
				if (!ChangeServiceConfig2(service, ServiceConfigFailureActions, ref info)) throw new Win32Exception();
			}
			finally
			{
				if (service != IntPtr.Zero) CloseServiceHandle(service);
				if (manager != IntPtr.Zero) CloseServiceHandle(manager);
				actionsHandle.Free();
			}
		}

		/// <summary>
		/// Sequential layout keeps the field order the native call reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct ServiceFailureActions
		{
			public int ResetPeriod;
			public string RebootMessage;
			public string Command;
			public int ActionCount;
			public IntPtr Actions;
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr OpenSCManager(string machineName, string databaseName, int access);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr OpenService(IntPtr manager, string serviceName, int access);

		[DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool ChangeServiceConfig2(IntPtr service, int infoLevel, ref ServiceFailureActions info);

		[DllImport("advapi32.dll")]
		private static extern bool CloseServiceHandle(IntPtr handle);
	}
}
