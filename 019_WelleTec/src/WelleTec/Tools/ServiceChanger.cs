/*
 * Changes the logon account of an installed service through the Win32 ChangeServiceConfig call.
 * ChangeServiceLogin resolves the service instance on the given server, takes the raw handle from
 * its ServiceController and passes NoChange or null for every setting except account name and
 * password. The enums mirror the Win32 service constants so they can go straight to the native
 * call.
 */
using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using WelleTec.Tools.Creds;

namespace WelleTec.Tools
{
    /// <summary>
    /// uint-based enums in public signatures are not CLS compliant.
    /// </summary>
    [CLSCompliant(false)]
    public class ServiceChanger
    {
        /// <summary>
        /// In the Win32 dependency list format, a name starting with this character denotes a
        /// load-order group rather than a single service.
        /// </summary>
        public const char ServiceControlGroupIdentifier = '+';

        [Flags]
        public enum ServiceType : uint
        {
            OwnProcess = 0x00000010,    // SERVICE_WIN32_OWN_PROCESS
            ShareProcess = 0x00000020,  // SERVICE_WIN32_SHARE_PROCESS
            KernelDriver = 0x00000001,  // SERVICE_KERNEL_DRIVER
            FileSystemDriver = 0x00000002, // SERVICE_FILE_SYSTEM_DRIVER
            InteractiveProcess = 0x00000100, // SERVICE_INTERACTIVE_PROCESS

            /// <summary>
            /// All bits set is the Win32 marker telling ChangeServiceConfig to leave this setting
            /// as it is.
            /// </summary>
            NoChange = 0xFFFFFFFF, // SERVICE_NO_CHANGE
        }



        public enum ServiceStartType : uint
        {
            BootStart = 0x00000000, //SERVICE_BOOT_START 
            SystemStart = 0x00000001, //SERVICE_SYSTEM_START 
            AutoStart = 0x00000002, //SERVICE_AUTO_START 
            DemandStart = 0x00000003, //SERVICE_DEMAND_START 
            Disabled = 0x00000004, //SERVICE_DISABLED 

            NoChange = 0xFFFFFFFF, // SERVICE_NO_CHANGE
        }




        public enum ServiceErrorControl : uint
        {
            Critical = 0x00000003, //SERVICE_ERROR_CRITICAL
            Ignore = 0x00000000, //SERVICE_ERROR_IGNORE
            Normal = 0x00000001, //SERVICE_ERROR_NORMAL
            Severe = 0x00000002, //SERVICE_ERROR_SEVERE
            
            NoChange = 0xFFFFFFFF, // SERVICE_NO_CHANGE
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after a false return;
        /// null string arguments leave the matching settings unchanged.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError=true)]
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



        public static void ChangeServiceLogin(string serverName, ProductInfo.Service service, int instance, ServiceCredentials credentials)
        {
            WelleTecServiceInfos serviceInfos = new WelleTecServiceInfos(serverName);
            ServiceInfo serviceInfo = serviceInfos.CreateServiceInstance(service, instance);
 
            int nullTagId;

            // Only the start name and password change; every other argument keeps the current
            // configuration.
            bool success = ServiceChanger.ChangeServiceConfig(
                serviceInfo.GetServiceController().ServiceHandle.DangerousGetHandle(),
                ServiceType.NoChange, 
                ServiceStartType.NoChange, 
                ServiceErrorControl.NoChange, 
                null, 
                null, 
                out nullTagId, 
                null, 
                credentials.UsernameResolved, 
                credentials.PasswordResolved, 
                null);

            if (!success)
            {
                // The Win32 error code travels as the exception's ErrorCode.
                throw new ExternalException("Error changing service configuration with ChangeServiceConfig", Marshal.GetLastWin32Error());
            }
        }
    }
}
