/*
 * Describes one managed process, either a desktop application or a service, and derives
 * per-instance copies of it. CreateApplication and CreateService fill the general constructor with
 * defaults for their kind. CreateServiceInstance clones a service descriptor through Clone, then
 * formats its Name and Display with the instance number. ProcessInfo wraps a descriptor and reads
 * these fields through its properties.
 */
using System;
using System.ServiceProcess;

namespace WelleTec.Tools
{
	public class ProcessDescriptor
	{
		internal string Exe, Display, Publisher;
		internal int StartOrder, StopOrder;
		internal ProcessInfoType Type;
		internal string Name;
		internal ProductInfo.Service service;
		public ProductInfo.Service Service { get{return service;} }
		internal int maxInstances;
		public int MaxInstances { get{return maxInstances;} }
		internal string ServiceAccountPrefix = string.Empty;
		internal string RegKey = string.Empty;
		internal ServiceStartMode StartMode = ServiceStartMode.Manual;
		internal string Description = "";
		internal string RemoteRegValueName;

		
		internal ProcessDescriptor()
		{
		}

		public ProcessDescriptor(string exe, string display, string publisher, string name, int startOrder, int stopOrder, ProductInfo.Service service, ProcessInfoType type, int maxInstances, ServiceStartMode startMode, string description, string hostRegValueName)
		{
			// Exe alone is allowed to be null here; Display and Publisher are trimmed directly.
			Exe = (exe != null) ? exe.Trim() : null;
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

		/// <summary>
		/// RegKey and ServiceAccountPrefix are not constructor parameters, so the object
		/// initializer copies them; without it the clone would fall back to empty strings.
		/// </summary>
		internal static ProcessDescriptor Clone(ProcessDescriptor desc)
		{
			return new ProcessDescriptor(desc.Exe, desc.Display, desc.Publisher,  desc.Name, desc.StartOrder, desc.StopOrder, desc.service, desc.Type,
				desc.maxInstances, desc.StartMode, desc.Description, desc.RemoteRegValueName)
				{ RegKey = desc.RegKey, ServiceAccountPrefix = desc.ServiceAccountPrefix };
		}

		/// <summary>
		/// Applications get an empty service name, no service kind, Disabled start mode and
		/// Int32.MaxValue as the instance limit.
		/// </summary>
		internal static ProcessDescriptor CreateApplication(string exe, string display, string publisher, int startOrder, int stopOrder)
		{
			return new ProcessDescriptor(exe, display, publisher, string.Empty,
				startOrder, stopOrder, 
				ProductInfo.Service.None, 
				ProcessInfoType.Application, 
				Int32.MaxValue, ServiceStartMode.Disabled, "", null);   // Desktop application, no restrictions				
		}

		public static ProcessDescriptor CreateService(string exe, string display, string publisher, string name, int startOrder, int stopOrder, ProductInfo.Service service, int maxInstances, ServiceStartMode startMode, string description, string hostRegValueName)
		{
			return new ProcessDescriptor(exe, display, publisher, name,
				startOrder, stopOrder, service, 
				ProcessInfoType.Service, 
				maxInstances, startMode, description, hostRegValueName);
        }

		/// <summary>
		/// Example for a Gateway descriptor whose Name is "Gw{0:X}": instance 0 strips the
		/// placeholder and gives "Gw". Instance 1 is decremented to 0 and formats to "Gw1".
		/// Instance 16 formats 16 as hex and gives "Gw10". Other services use instance + 1
		/// directly, so instance 0 fills "{0}" with 1.
		/// </summary>
		public static ProcessDescriptor CreateServiceInstance(ProcessDescriptor descSrc, int instance)
		{
			ProcessDescriptor desc = ProcessDescriptor.Clone(descSrc);
			if (desc.service == ProductInfo.Service.Gateway)
			{
				// Don't create -1 for the first one
				if (instance == 0)
				{
					desc.Name = desc.Name.Replace("{0:X}", string.Empty);
					desc.Display = desc.Display.Replace("{0:X}", string.Empty);
				}
				else
				{
					instance--;
				}
			}
			desc.Display = string.Format(desc.Display, instance + 1);
			desc.Name = string.Format(desc.Name, instance + 1);

			return desc;
		}

		public override string ToString()
		{
			return Display + " " + Type.ToString();
		}


	}

}
