/*
 * Declares two execution states, with InProgress as the zero default.
 */
using System.Security;

namespace WelleTec.Tools.WindowsInstaller
{
    public enum MsiProgressExecutionState
    {
        InProgress = 0,
        BeginScript = 1
    }
}
