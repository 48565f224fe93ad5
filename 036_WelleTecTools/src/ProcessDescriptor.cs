/*
 * Describes one application or service: its executable, display text, publisher, start and stop
 * order, service kind, start mode and instance limit. The public constructor stores these values.
 * CreateApplication and CreateService fill in the fields that are fixed for each kind.
 * CreateServiceInstance copies a descriptor through Clone and fills the instance number into the
 * Display and Name format strings. ProcessInfo reads a descriptor through read-only properties.
 */
namespace WelleTec.Tools
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.ServiceProcess;
    using System.Windows.Forms;

    public class ProcessDescriptor
    {
        internal string Exe = null; // The name of the executable (Image Name)
        internal string Display = null; // The display name
        internal string Publisher;
        internal int StartOrder = 0; // As displayed in Windows Control panel, this is the order the item should start in.
        internal int StopOrder = 0; // As displayed in Windows Control panel, this is the order the item should stop in.
        internal WelleTec.Tools.ProcessInfoType Type;
        internal string Name;
        internal string ServiceAccountPrefix = string.Empty;
        internal ProductInfo.Service service;
        internal string RegKey = string.Empty;
        /// <summary>
        /// Upper bound on instances; applications get int.MaxValue from CreateApplication.
        /// </summary>
        internal int maxInstances;
        internal ServiceStartMode StartMode = ServiceStartMode.Manual;
        internal string Description = "";
        /// <summary>
        /// Filled from the constructor's hostRegValueName argument.
        /// </summary>
        internal string RemoteRegValueName = null;

        public ProductInfo.Service Service
        {
            get
            {
                return this.service;
            }
        }

        public int MaxInstances
        {
            get
            {
                return this.maxInstances;
            }
        }

        internal ProcessDescriptor()
        {
        }

        public ProcessDescriptor(string exe, string display, string publisher, string name, int startOrder, int stopOrder, ProductInfo.Service service, WelleTec.Tools.ProcessInfoType type, int maxInstances, ServiceStartMode startMode, string description, string hostRegValueName)
        {
            // Exe may be null and stays null, but Display and Publisher are trimmed without a null
            // check, so a null for either throws NullReferenceException.
            this.Exe = (exe != null) ? exe.Trim() : null;
            this.Display = display.Trim();
            this.Publisher = publisher.Trim();
            this.StartOrder = startOrder;
            this.StopOrder = stopOrder;
            this.Name = name;
            this.service = service;
            this.Type = type;
            this.maxInstances = maxInstances;
            this.StartMode = startMode;
            this.Description = description;
            this.RemoteRegValueName = hostRegValueName;
        }

        /// <summary>
        /// Copies every field through the public constructor, so Display and Publisher are trimmed
        /// again; RegKey and ServiceAccountPrefix are copied too.
        /// </summary>
        internal static ProcessDescriptor Clone(ProcessDescriptor desc)
        {
            return new ProcessDescriptor(desc.Exe, desc.Display, desc.Publisher, desc.Name, desc.StartOrder, desc.StopOrder, desc.service, desc.Type, desc.maxInstances, desc.StartMode, desc.Description, desc.RemoteRegValueName)
                { RegKey = desc.RegKey, ServiceAccountPrefix = desc.ServiceAccountPrefix };
        }

        internal static ProcessDescriptor CreateApplication(string exe, string display, string publisher, int startOrder, int stopOrder)
        {
            // Applications get an empty Name, Service.None, int.MaxValue (0x7fffffff) instances
            // and Disabled start mode.
            return new ProcessDescriptor(exe, display, publisher, string.Empty, startOrder, stopOrder, ProductInfo.Service.None, WelleTec.Tools.ProcessInfoType.Application, 0x7fffffff, ServiceStartMode.Disabled, "", null);
        }

        public static ProcessDescriptor CreateService(string exe, string display, string publisher, string name, int startOrder, int stopOrder, ProductInfo.Service service, int maxInstances, ServiceStartMode startMode, string description, string hostRegValueName)
        {
            return new ProcessDescriptor(exe, display, publisher, name, startOrder, stopOrder, service, WelleTec.Tools.ProcessInfoType.Service, maxInstances, startMode, description, hostRegValueName);
        }

        /// <summary>
        /// Display and Name act as composite format strings whose argument is the instance number.
        /// For example, Name "Svc{0}" with instance 0 gives "Svc1", because non-Gateway instances
        /// are numbered from 1.
        /// </summary>
        public static ProcessDescriptor CreateServiceInstance(ProcessDescriptor descSrc, int instance)
        {
            ProcessDescriptor target = Clone(descSrc);
            // Gateway instances are numbered differently. Instance 0 drops the "{0:X}"
            // placeholder, so Name "Gw{0:X}" becomes "Gw". Instance n ≥ 1 is first decremented and
            // then formatted as n in hex, so instance 11 gives "GwB".
            if (target.service == ProductInfo.Service.Gateway)
            {
                if (instance == 0)
                {
                    target.Name = target.Name.Replace("{0:X}", string.Empty);
                    target.Display = target.Display.Replace("{0:X}", string.Empty);
                }
                else
                {
                    instance--;
                }
            }
            // Any braces that are not placeholders make string.Format throw FormatException.
            target.Display = string.Format(target.Display, instance + 1);
            target.Name = string.Format(target.Name, instance + 1);
            return target;
        }

        /// <summary>
        /// Returns the display name followed by the enum name of Type.
        /// </summary>
        public override string ToString()
        {
            return (this.Display + " " + this.Type);
        }
    }
}
