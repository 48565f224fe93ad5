/*
 * Declares two progress directions: Forward, the zero default, and Backward.
 */
using System.Security;

namespace WelleTec.Tools.WindowsInstaller
{
    public enum MsiProgressDirection
    {
        Forward = 0,
        Backward = 1
    }
}
