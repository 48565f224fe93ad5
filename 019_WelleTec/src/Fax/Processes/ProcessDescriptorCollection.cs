using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceProcess;

namespace Fax.Processes
{
    /// <summary>
    ///     Collection of process descriptors.
    /// </summary>
    public class ProcessDescriptorCollection : Collection<IProcessDescriptor>
    {
        public void AddRange( IEnumerable<IProcessDescriptor> collection )
        {
            foreach( IProcessDescriptor desc in collection )
            {
                Add( desc );
            }
        }

        /// <summary>
        ///     Create a collection of ProcessController by the descriptors for all found instances on this machine.
        /// </summary>
        public ProcessControllerCollection GetControllers( string rootFolder, bool createEmptyControllerIfNecessary )
        {
            // Controllers are grouped by descriptor in collection order. Both descriptor types
            // shown add at least one controller each, a placeholder when nothing is found.
            ProcessControllerCollection controllers = new ProcessControllerCollection();
            foreach( IProcessDescriptor processDescriptor in this )
            {
                controllers.AddRange( processDescriptor.GetControllers( rootFolder, createEmptyControllerIfNecessary ) );
            }
            return controllers;
        }
    }
}
