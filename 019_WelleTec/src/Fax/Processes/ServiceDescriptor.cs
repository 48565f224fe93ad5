/*
 * Service-specific descriptor that adds the service name, start mode and dependency names to the
 * common fields, and hands itself to ServiceController.CreateControllers to build controllers.
 */
using System.Collections.Generic;
using System.ServiceProcess;

namespace Fax.Processes
{
    /// <summary>
    ///     Contains metadata representing desired control state of a particular service
    /// </summary>
    public class ServiceDescriptor : ProcessDescriptor, IServiceDescriptor
    {
        public ServiceDescriptor()
        {
            // Starts as an empty list, so readers need not handle null unless a caller assigns it.
            ServicesDependedOn = new List<string>();
        }

        public virtual string ServiceName { get; set; }
        public ServiceStartMode DefaultStartMode { get; set; }

        public IEnumerable<string> ServicesDependedOn { get; set; }


        public override ProcessControllerCollection GetControllers( string rootFolder, bool createEmptyControllerIfNecessary )
        {
            return ServiceController.CreateControllers( this, rootFolder, createEmptyControllerIfNecessary );
        }
    }
}
