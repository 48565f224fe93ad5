/*
 * Holds descriptors and gathers the controllers of all of them into one collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fax.Processes
{
    /// <summary>
    /// <see cref="Collection{IProcessDescriptor}" /> of <see cref="IProcessDescriptor" />s.
    /// </summary>
    public class ProcessDescriptorCollection : Collection<IProcessDescriptor>
    {
        public void AddRange(IEnumerable<IProcessDescriptor> collection)
        {
            foreach (var item in collection)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Calls GetControllers on each descriptor in collection order and appends the results. An
        /// empty collection yields an empty result, and a duplicated descriptor yields duplicate
        /// controllers.
        /// </summary>
        public ProcessControllerCollection GetControllers(string rootFolder, bool createEmptyControllerIfNecessary)
        {
            var result = new ProcessControllerCollection();

            foreach (var item in this)
            {
                result.AddRange(item.GetControllers(rootFolder, createEmptyControllerIfNecessary));
            }

            return result;
        }
    }
}
