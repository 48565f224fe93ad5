/*
 * Event arguments that pass an installer context and a clean flag to handlers, with a State slot
 * that starts null and can be set freely.
 */
using System;

namespace Fax.Installation
{
    public class InstallerEventArgs : EventArgs
    {
        private readonly IInstallerContext context;
        private readonly bool clean;

        public InstallerEventArgs(IInstallerContext context, bool clean)
        {
            this.clean = clean;
            this.context = context;
            State = null;
        }

        public object State { get; set; }

        public IInstallerContext Context
        {
            get { return context; }
        }

        public bool Clean
        {
            get { return clean; }
        }
    }
}
