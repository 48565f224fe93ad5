/*
 * Combinable flags selecting work monitor behaviors: progress bar, error message, thrown
 * exception, cancel button and cancel handling.
 */
using System;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	[Flags]
	public enum WorkMonitorFeatures
	{
		None = 0x00,
		ProgressBar = 0x01,
		ErrorMessage = 0x02,
		ThrowException = 0x04,
		CancelButton = 0x08,
		CancelHandling = 0x10,
	}
}
