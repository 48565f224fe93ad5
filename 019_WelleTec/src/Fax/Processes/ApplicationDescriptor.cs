using System;
using System.IO;

namespace Fax.Processes
{
    /// <summary>
    ///     Contains metadata representing desired control state of a particular application
    /// </summary>
    public class ApplicationDescriptor : ProcessDescriptor, IApplicationDescriptor
    {
        private string processName;

        /// <summary>
        ///     Name of the process; derived from the executable path if not set explicitly.
        /// </summary>
        public string ProcessName
        {
            get
            {
                // An explicit value, even an empty one, wins. Otherwise "C:\App\Foo.exe" yields
                // "Foo". Null comes back only when neither is set, because ExecutablePath defaults
                // to "".
                if( processName == null && !String.IsNullOrWhiteSpace( ExecutablePath ) )
                {
                    return Path.GetFileNameWithoutExtension( ExecutablePath );
                }
                return processName;
            }
            set { processName = value; }
        }

        public override ProcessControllerCollection GetControllers( string rootFolder, bool createEmptyControllerIfNecessary )
        {
            return ApplicationController.CreateControllers( this, rootFolder, createEmptyControllerIfNecessary );
        }
    }
}
