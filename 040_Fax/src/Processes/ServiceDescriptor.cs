/*
 * Describes a Windows service by its service name. Controllers are created through
 * ServiceController, which matches installed services by that name, ignoring case.
 */
using System.Collections.Generic;
using System.ServiceProcess;

namespace Fax.Processes
{
    /// <summary>
    /// Normal Windows service descriptor.
    /// </summary>
    public class ServiceDescriptor : ProcessDescriptor, IServiceDescriptor
    {
        public ServiceDescriptor()
        {
            // The dependency list starts empty rather than null, so it can be enumerated without a
            // null check.
            this.ServicesDependedOn = new List<string>();
        }

        public virtual string ServiceName { get; set; }

        public ServiceStartMode DefaultStartMode { get; set; }

        public IEnumerable<string> ServicesDependedOn { get; set; }

        public override ProcessControllerCollection GetControllers(string rootFolder, bool createEmptyControllerIfNecessary)
        {
            return ServiceController.CreateControllers(this, rootFolder, createEmptyControllerIfNecessary);
        }
    }
}
