/*
 * Describes an executable application whose process name defaults to the executable's file name.
 * Controller creation goes to ApplicationController, which matches running processes by that name.
 */
using System.IO;

namespace Fax.Processes
{
    /// <summary>
    /// Descriptor of a normal executable application.
    /// </summary>
    public class ApplicationDescriptor : ProcessDescriptor, IApplicationDescriptor
    {
        private string processName;

        #region Public Properties

        public string ProcessName
        {
            get
            {
                // An explicitly set name wins, even an empty one. Without one, an ExecutablePath
                // of "bin\fax.exe" yields "fax". If both are unset or blank, null is returned.
                if (this.processName == null && !string.IsNullOrWhiteSpace(this.ExecutablePath))
                {
                    return Path.GetFileNameWithoutExtension(this.ExecutablePath);
                }
                return this.processName;
            }
            set
            {
                this.processName = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Controllers are looked up through the ProcessName property, not Name.
        /// </summary>
        public override ProcessControllerCollection GetControllers(string rootFolder, bool createEmptyControllerIfNecessary)
        {
            return ApplicationController.CreateControllers(this, rootFolder, createEmptyControllerIfNecessary);
        }

        #endregion
    }
}
