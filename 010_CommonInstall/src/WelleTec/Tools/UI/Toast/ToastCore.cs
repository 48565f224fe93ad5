using System.Windows.Forms;
using Microsoft.Win32;

namespace WelleTec.Tools.UI.Toast
{
    /// <summary>
    /// callback prototype for toast navigation button.
    /// </summary>
    /// <param name="toast"></param>
    public delegate void NavigateEventHandler(Toast toast);

    /// <summary>
    /// Notification's exhibited state.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// None is 0, so a status that was never set reads as None rather than Queued.
        /// </summary>
        None,
        Queued,
        Pending,
        Starting,
        Entering,
        Waiting,
        Pinned,
        Leaving,
        Done,
        Aborted
    }
}
