using System;

namespace Fax.Installation
{
    /// <summary>
    /// Provides installation event arguments/data.
    /// </summary>
    public class InstallerEventArgs : EventArgs
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="context">The installer context.</param>
        /// <param name="clean">True if this is a clean install, false for upgrade.</param>
        public InstallerEventArgs(IInstallerContext context, bool clean)
        {
            this.clean = clean;
            this.context = context;
            // State starts null for each new instance; it persists only if the same args object is
            // reused across calls.
            State = null;
        }

        /// <summary>
        /// State.  For Pre/Post Install etc. events, the state persists between calls.
        /// </summary>
        public object State
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the installation context.
        /// </summary>
        public IInstallerContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// Indicates if a this is a clean installation (true) or upgrade (false).
        /// </summary>
        public bool Clean
        {
            get { return clean; }
        }

        private readonly IInstallerContext context;
        private readonly bool clean;
    }
}
