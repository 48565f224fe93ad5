/*
 * Base for process descriptors: it holds the shared settings and leaves controller creation to
 * each subclass through GetControllers.
 */
using System;

namespace Fax.Processes
{
    /// <summary>
    /// Abstract implementation of <see cref="IProcessDescriptor" /> which all process descriptors
    /// must extend.
    /// </summary>
    public abstract class ProcessDescriptor : IProcessDescriptor
    {
        #region Constructors and Destructors

        /// <summary>
        /// Strings start empty rather than null. Zero timeouts make the shown controllers fall back
        /// to their own fifteen-second defaults.
        /// </summary>
        protected ProcessDescriptor()
        {
            this.Name = "";
            this.Description = "";
            this.Publisher = "";
            this.ExecutablePath = "";
            this.StartTimeout = TimeSpan.Zero;
            this.StopTimeout = TimeSpan.Zero;
        }

        #endregion

        #region Public Properties

        public string ExecutablePath { get; set; }

        public virtual string Name { get; set; }

        public string Description { get; set; }

        public string Publisher { get; set; }

        public int StartOrder { get; set; }

        public int StopOrder { get; set; }

        public TimeSpan StartTimeout { get; set; }

        public TimeSpan StopTimeout { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// In the shown subclasses, when nothing matches, the result holds one controller with no
        /// process or service, whatever the flag says.
        /// </summary>
        public abstract ProcessControllerCollection GetControllers(string rootFolder, bool createEmptyControllerIfNecessary);

        #endregion
    }
}
