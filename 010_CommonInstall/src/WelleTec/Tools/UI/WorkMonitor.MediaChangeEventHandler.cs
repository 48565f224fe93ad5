using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading; //for async callback and thread synchronization 

namespace WelleTec.Tools.UI
{
    /// <summary>
    /// Standard sender plus event-arguments shape for media change notifications.
    /// </summary>
    public delegate void MediaChangeEventHandler(Object sender, MediaChangeEventArgs e);

}
