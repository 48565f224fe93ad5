/*
 * A list of process controllers that descriptors fill and merge; AddRange appends each item
 * through Add, in enumeration order.
 */
using System.ServiceProcess;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fax.Processes
{
    public class ProcessControllerCollection : Collection<ProcessController>
    {
        public void AddRange( IEnumerable<ProcessController> collection )
        {
            foreach( ProcessController controller in collection )
            {
                Add( controller );
            }
        }

        public void StopIfRunning()
        {
        }
    }
}
