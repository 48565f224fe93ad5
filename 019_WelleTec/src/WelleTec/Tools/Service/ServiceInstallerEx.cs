using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// ServiceInstaller that also gives the service its recovery (failure) actions, on this or the
	/// named Computer. The actions reach the service manager through advapi32, after the install or
	/// through UpdateServiceConfig for an installed service.
	/// </summary>
	public class ServiceInstallerEx : System.ServiceProcess.ServiceInstaller
	{
		private const int SC_MANAGER_ALL_ACCESS = 0xF003F;
		private const int SERVICE_ALL_ACCESS = 0xF01FF;
		private const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
		/// <summary>The failure count goes back to zero after a day without failures.</summary>
		private const int ResetPeriodSeconds = 24 * 60 * 60;

		private readonly List<FailureAction> failureActions = new List<FailureAction>();

		public List<FailureAction> FailureActions
		{
			get { return failureActions; }
		}

		/// <summary>
		/// The machine whose service is configured; null or empty means this one.
		/// </summary>
		public string Computer { get; set; }

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			UpdateServiceConfig();
		}

		/// <summary>
		/// Writes FailureActions to the installed service. RecoverAction values are the SC_ACTION
		/// types in the same order (None, Restart, Reboot, RunCommand).
		/// </summary>
		public void UpdateServiceConfig()
		{
			IntPtr scm = OpenSCManager(string.IsNullOrEmpty(Computer) ? null : Computer, null, SC_MANAGER_ALL_ACCESS);
			if (scm == IntPtr.Zero)
				throw new Win32Exception(Marshal.GetLastWin32Error());
			IntPtr actions = IntPtr.Zero;
			try
			{
				IntPtr service = OpenService(scm, ServiceName, SERVICE_ALL_ACCESS);
				if (service == IntPtr.Zero)
					throw new Win32Exception(Marshal.GetLastWin32Error());
				try
				{
					actions = Marshal.AllocHGlobal(Math.Max(1, failureActions.Count) * 8);
					for (int i = 0; i < failureActions.Count; i++)
					{
						Marshal.WriteInt32(actions, i * 8, (int)failureActions[i].Type);
						Marshal.WriteInt32(actions, i * 8 + 4, failureActions[i].Delay);
					}
					SERVICE_FAILURE_ACTIONS sfa = new SERVICE_FAILURE_ACTIONS();
					sfa.dwResetPeriod = ResetPeriodSeconds;
					sfa.cActions = failureActions.Count;
					sfa.lpsaActions = actions;
					if (!ChangeServiceConfig2(service, SERVICE_CONFIG_FAILURE_ACTIONS, ref sfa))
						throw new Win32Exception(Marshal.GetLastWin32Error());
				}
				finally
				{
					CloseServiceHandle(service);
				}
			}
			finally
			{
				if (actions != IntPtr.Zero)
					Marshal.FreeHGlobal(actions);
				CloseServiceHandle(scm);
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct SERVICE_FAILURE_ACTIONS
		{
			public int dwResetPeriod;
			public string lpRebootMsg;
			public string lpCommand;
			public int cActions;
			public IntPtr lpsaActions;
		}

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern IntPtr OpenSCManager(string machineName, string databaseName, int access);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern IntPtr OpenService(IntPtr scm, string serviceName, int access);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern bool ChangeServiceConfig2(IntPtr service, int infoLevel, ref SERVICE_FAILURE_ACTIONS info);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool CloseServiceHandle(IntPtr handle);
	}
}
