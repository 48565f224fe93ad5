/*
 * Lists the modify modes. Modify is 0, so it is the value an unset field holds.
 */
using System.Windows.Forms;

using CommonInstall;
using CommonInstall.Features;

namespace CommonInstall.Pages
{
    public enum ModifyMode
    {
        Modify,
        Repair,
        Remove
    }
}
