using System;
using System.ServiceProcess;

namespace WelleTec.Tools
{
	public class ProcessDescriptor
	{
		//English description of service
		internal string Description = "";
		//file name of exe
		internal string Exe;

		//Operating system display for process.
		internal string Display;

		//The Publisher of the exe
		internal string Publisher;

		/// <summary>
		/// The order the process starts in relative to other processes.
		/// </summary>
		internal int StartOrder;

		/// <summary>
		/// The order the process stops in relative to other processes.
		/// </summary>
		internal int StopOrder;

		/// <summary>
		/// Defines if process is service or exe
		/// </summary>
		internal ProcessInfoType Type;

		/// <summary>
		/// Complete name of service (the name in the registry). Only applicable for Services.
		/// </summary>
		internal string Name;

		internal ProductInfo.Service service;
		public ProductInfo.Service Service
		{
			get { return service; }
		}

		/// <summary>
		/// Value name of the registry setting for the remote host. Only applicable for Services.
		/// </summary>
		internal string RemoteRegValueName;

		/// <summary>
		/// Maximum number of instances. Only applicable for Services.
		/// </summary>
		internal int maxInstances;
		public int MaxInstances
		{
			get { return maxInstances; }
		}

		internal string ServiceAccountPrefix = string.Empty;

		/// <summary>
		/// Base regkey if special base is used other then End products\welletec
		/// </summary>
		internal string RegKey = string.Empty;

		/// <summary>
		/// Defines start mode of service and task scheduler.
		/// </summary>
		internal ServiceStartMode StartMode = ServiceStartMode.Manual;

		/// <summary>
		/// Create a processDescriptor object
		/// </summary>
		/// <param name="exe">Complete pth of executables</param>
		/// <param name="display">Title to desplay for process</param>
		/// <param name="publisher">Publisher of exe</param>
		/// <param name="name">Full name of service (name in registry)</param>
		/// <param name="startOrder">Process start order</param>
		/// <param name="stopOrder">Process stop order</param>
		/// <param name="service">Service value for this service</param>
		/// <param name="type">Type of process</param>
		/// <param name="maxInstances">Maximum number of instances which can run</param>
		/// <param name="startMode">Start mode scenario</param>
		/// <param name="description">Description of service in version independent manor</param>
		/// <param name="hostRegValueName">Name of registry setting in current culture</param>
		public ProcessDescriptor(string exe, string display, string publisher, string name, int startOrder, int stopOrder, ProductInfo.Service service, ProcessInfoType type, int maxInstances, ServiceStartMode startMode, string description, string hostRegValueName)
		{
			Exe = exe == null ? null : exe.Trim();
			Display = display.Trim();
			Publisher = publisher.Trim();
			StartOrder = startOrder;
			StopOrder = stopOrder;
			Name = name;
			this.service = service;
			Type = type;
			this.maxInstances = maxInstances;
			StartMode = startMode;
			Description = description;
			RemoteRegValueName = hostRegValueName;
		}

		internal ProcessDescriptor() { }

		internal static ProcessDescriptor Clone(ProcessDescriptor desc)
		{
			return new ProcessDescriptor(desc.Exe, desc.Display, desc.Publisher, desc.Name, desc.StartOrder,
				desc.StopOrder, desc.service, desc.Type, desc.maxInstances, desc.StartMode, desc.Description, desc.RemoteRegValueName)
				{ RegKey = desc.RegKey, ServiceAccountPrefix = desc.ServiceAccountPrefix };
		}

		internal static ProcessDescriptor CreateApplication(string exe, string display, string publisher,
			int startOrder, int stopOrder)
		{
			// An application has no service name and no registry value name. Its instance count is
			// unlimited (int.MaxValue) and its start mode is Disabled.
			return new ProcessDescriptor(exe, display, publisher, string.Empty, startOrder, stopOrder,
				ProductInfo.Service.None, ProcessInfoType.Application, int.MaxValue, ServiceStartMode.Disabled, "", null);
		}

		public static ProcessDescriptor CreateService(string exe, string display, string publisher, string name,
			int startOrder, int stopOrder, ProductInfo.Service service, int maxInstances, ServiceStartMode startMode, string description, string hostRegValueName)
		{
			return new ProcessDescriptor(exe, display, publisher, name, startOrder, stopOrder,
				service, ProcessInfoType.Service, maxInstances, startMode, description, hostRegValueName);
		}
		/// <summary>
		/// Name and Display are format strings in which {0}/{0:X} becomes the instance number plus
		/// one. For a Gateway, instance 0 has that token removed, which gives the plain name, and
		/// instance n becomes number n. For example, instance 2 gives "2", not "3".
		/// </summary>
		public static ProcessDescriptor CreateServiceInstance(ProcessDescriptor descSrc, int instance)
		{
			ProcessDescriptor desc = Clone(descSrc);
			if (desc.service == ProductInfo.Service.Gateway)
			{
				if (instance == 0)
				{
					desc.Name = desc.Name.Replace("{0:X}", string.Empty);
					desc.Display = desc.Display.Replace("{0:X}", string.Empty);
				}
				else
					instance -= 1;
			}
			desc.Display = string.Format(desc.Display, instance + 1);
			desc.Name = string.Format(desc.Name, instance + 1);
			return desc;
		}

		public override string ToString()
		{
			return Display + " " + Type;
		}
	}
}
