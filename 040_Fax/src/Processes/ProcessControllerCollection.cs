/*
 * Holds process controllers. AddRange appends each item of a sequence in order, which lets
 * descriptor collections merge what each descriptor returns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fax.Processes
{
    /// <summary>
    /// <see cref="Collection{T}" /> of <see cref="ProcessController" />s.
    /// </summary>
    public class ProcessControllerCollection : Collection<ProcessController>
    {
        public void AddRange(IEnumerable<ProcessController> collection)
        {
            foreach (var item in collection)
            {
                this.Add(item);
            }
        }

        public void StopIfRunning()
        {
        }
    }
}
