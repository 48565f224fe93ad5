using System;
using System.Runtime.InteropServices;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Class to change the properties of a Windows Service
	/// </summary>
	[CLSCompliant(false)]
	public class ServiceChanger
	{
		#region API Service control declarations
		[Flags]
		public enum ServiceType : uint
		{
			OwnProcess = 0x00000010,
			ShareProcess = 0x00000020,
			KernelDriver = 0x00000001,
			FileSystemDriver = 0x00000002,
			InteractiveProcess = 0x00000100,
			/// <summary>
			/// 0xffffffff is the value ChangeServiceConfig takes to leave a setting unchanged; the
			/// other two enums use it the same way.
			/// </summary>
			NoChange = 0xffffffff
		}

		public enum ServiceStartType : uint
		{
			BootStart = 0x00000000,
			SystemStart = 0x00000001,
			AutoStart = 0x00000002,
			DemandStart = 0x00000003,
			Disabled = 0x00000004,
			NoChange = 0xffffffff
		}

		// See msdn documentation for this enumeration.
		public enum ServiceErrorControl : uint
		{
			Critical = 0x00000003,
			Ignore = 0x00000000,
			Normal = 0x00000001,
			Severe = 0x00000002,
			NoChange = 0xffffffff
		}
		[DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig", SetLastError = true)]
		public static extern bool ChangeServiceConfig(
			IntPtr hService,
			ServiceType dwServiceType,
			ServiceStartType dwStartType,
			ServiceErrorControl dwErrorControl,
			string lpBinaryPathName,
			string lpLoadOrderGroup,
			out int lpdwTagId,
			string lpDependencies,
			string lpServiceStartName,
			string lpPassword,
			string lpDisplayName);

		#endregion

		/// <summary>
		/// A service control group specifier.
		/// </summary>
		/// <remarks>
		/// Prefix a service control name with this identifier to indicate that the service is actually in the control group name.
		/// </remarks>
		public const char ServiceControlGroupIdentifier = '+';

		/// <summary>
		/// Change the service login to the given credentials.
		/// </summary>
		/// <param name="serverName">Server that has a service installed.</param>
		/// <param name="service">Installed service to change.</param>
		/// <param name="instance">Instance of installed service (0-based).</param>
		/// <param name="credentials">Service Credentials to set into the service.</param>
		public static void ChangeServiceLogin(string serverName, ProductInfo.Service service, int instance,
		                                      ServiceCredentials credentials)
		{
			WelleTecServiceInfos welleTecServices = new WelleTecServiceInfos(serverName);
			ServiceInfo serviceInfo = welleTecServices.CreateServiceInstance(service, instance);
			int tagID;
			// Only the logon name and password are changed; every other setting is passed as
			// NoChange or null so the existing configuration is kept.
			if (!ChangeServiceConfig(serviceInfo.GetServiceController().ServiceHandle.DangerousGetHandle(),
			                         ServiceType.NoChange,
			                         ServiceStartType.NoChange,
			                         ServiceErrorControl.NoChange,
			                         null,
			                         null,
			                         out tagID,
			                         null,
			                         credentials.UsernameResolved,
			                         credentials.PasswordResolved,
			                         null))
			{
				// The last error must be read straight after the failing call, before any other
				// call can overwrite it.
				int win32error = Marshal.GetLastWin32Error(); // Got to do this here to be safe on 64bit machines
				throw new ExternalException("Error changing service configuration with ChangeServiceConfig", win32error);
			}
		}
	}
}
