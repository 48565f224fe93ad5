/*
 * Common descriptor data shared by application and service descriptors; each subclass supplies
 * GetControllers to turn the description into controllers.
 */
using System;

namespace Fax.Processes
{
    /// <summary>
    ///     Abstract base class for process/service descriptors.
    /// </summary>
    public abstract class ProcessDescriptor : IProcessDescriptor
    {
        protected ProcessDescriptor()
        {
            // Text fields start empty rather than null. Zero timeouts make the controllers
            // substitute their own 15 s defaults.
            Name = "";
            Description = "";
            Publisher = "";
            ExecutablePath = "";

            StartTimeout = TimeSpan.Zero;
            StopTimeout = TimeSpan.Zero;
        }

        /// <summary>
        ///     Full path of controlled process/service executable file.
        /// </summary>
        public string ExecutablePath { get; set; }

        public virtual string Name { get; set; }
        public string Description { get; set; }
        public string Publisher { get; set; }
        public int StartOrder { get; set; }
        public int StopOrder { get; set; }
        public TimeSpan StartTimeout { get; set; }
        public TimeSpan StopTimeout { get; set; }

        public abstract ProcessControllerCollection GetControllers( string rootFolder, bool createEmptyControllerIfNecessary );
    }
}
