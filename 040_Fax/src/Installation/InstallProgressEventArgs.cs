/*
 * Read-only event arguments for installation progress, wrapping an InstallProgressInfo and
 * forwarding each property to the member of the same name on it, so the event carries no progress
 * values of its own.
 */
using System;

namespace Fax.Installation
{
    public class InstallProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Assigned once in the constructor; every property reads through this field rather than
        /// holding its own value.
        /// </summary>
        private readonly InstallProgressInfo info;

        public InstallProgressEventArgs(InstallProgressInfo info)
        {
            this.info = info;
        }

        public string Summary
        {
            get { return info.Summary; }
        }

        public int TotalExpectedTicks
        {
            get { return info.TotalExpectedTicks; }
        }

        public int TotalTicks
        {
            get { return info.TotalTicks; }
        }

        public int TotalPercentage
        {
            get { return info.TotalPercentage; }
        }

        public string ItemName
        {
            get { return info.ItemName; }
        }

        public int ItemExpectedTicks
        {
            get { return info.ItemExpectedTicks; }
        }

        public int ItemTicks
        {
            get { return info.ItemTicks; }
        }

        public int ItemPercentage
        {
            get { return info.ItemPercentage; }
        }

        public string ItemAction
        {
            get { return info.ItemAction; }
        }

        public string ItemDetail
        {
            get { return info.ItemDetail; }
        }
    }
}
