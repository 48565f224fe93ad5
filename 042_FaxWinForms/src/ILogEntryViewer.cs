/*
 * Contract for showing one LogEntry in a window under an owner, and for supplying an Image.
 */
using Fax.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Fax.WinForms
{
    public interface ILogEntryViewer
    {
        void ShowEntry(IWin32Window owner, string title, LogEntry entry);
        Image GetImage();
    }
}
