using System;
using System.Windows.Forms;
using System.Drawing;

namespace WelleTec.Tools.UI.Toast.Controls
{
    /// <summary>
    /// Contract for the custom content display.
    /// </summary>
    public interface IControl
    {
        /// <summary>
        /// An instance must support read/write string - named Message. This
        /// is used to communicate messages for the user in multiple program
        /// states.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// An instance must support .NET image - named Image. This is used
        /// to communicate with the user about the notification's state.
        /// This property must not throw.
        /// </summary>
        Image Image { get; set; }

        /// <summary>
        /// An instance must support a write-only EvenHandler - named OnNavigate.
        /// </summary>
        EventHandler OnNavigate { set; }
    }
}
