using System;

namespace Fax.Installation
{
    /// <summary>
    /// EventArgs class for install progress events.
    /// </summary>
	public class InstallProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Every property reads through to this info object on each call, so a null info fails only
		/// when a property is read. Later changes to the info are visible through these args.
		/// </summary>
		private readonly InstallProgressInfo info;

	    /// <summary>
	    /// Class constructor.
	    /// </summary>
		/// <param name="info">The progress info.</param>
		public InstallProgressEventArgs(InstallProgressInfo info)
		{
			this.info = info;
		}

        /// <summary>
        /// A summary describing the current state of the installation.  Typically
        /// describes the item currently being installed.
        /// </summary>
		public string Summary
		{
			get
			{
				return info.Summary;
			}
		}

        /// <summary>
        /// Total expected ticks for the entire installation (from the manifest, which should be erring on the high side).
        /// </summary>
		public int TotalExpectedTicks
		{
			get
			{
				// This is an estimate and meant to run high, so TotalTicks can end up below it
				// when the installation finishes.
				return info.TotalExpectedTicks;
			}
		}

        /// <summary>
        /// Total number of ticks consumed throughout the entire installation thus far.
        /// </summary>
		public int TotalTicks
		{
			get
			{
				return info.TotalTicks;
			}
		}

        /// <summary>
        /// Percentage of the progress bar representing the total completion of the installation.
        /// </summary>
		public int TotalPercentage
		{
			get
			{
				return info.TotalPercentage;
			}
		}

        /// <summary>
        /// Name of the current item being installed.
        /// </summary>
		public string ItemName
		{
			get
			{
				return info.ItemName;
			}
		}

        /// <summary>
        /// Total expected ticks for the current item being installed.  Not all installers
        /// will be able to predict this as some things (such as webservice registrations) are
        /// cut and dry.
        /// </summary>
		public int ItemExpectedTicks
		{
			get
			{
				// Installers that cannot predict their work may report no meaningful expected
				// count, so ItemPercentage is only a rough guide for those items.
				return info.ItemExpectedTicks;
			}
		}

        /// <summary>
        /// Total ticks that have been used by the current installer.
        /// </summary>
		public int ItemTicks
		{
			get
			{
				return info.ItemTicks;
			}
		}

        /// <summary>
        /// Total percentage completion for the current installer.
        /// </summary>
		public int ItemPercentage
		{
			get
			{
				return info.ItemPercentage;
			}
		}

        /// <summary>
        /// Provides the current actions which is transient, but gets the important point of the current
        /// task.
        /// </summary>
		public string ItemAction
		{
			get
			{
				return info.ItemAction;
			}
		}

        /// <summary>
        /// Provides the current detail action which is used to expand upon the current action, usually informing
        /// the user in more detail what is currently executing.
        /// </summary>
		public string ItemDetail
		{
			get
			{
				return info.ItemDetail;
			}
		}
	}
}
