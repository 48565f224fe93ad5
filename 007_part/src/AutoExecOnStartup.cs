/*
 * Registers an assembly-resolve handler on the current application domain whenever an instance is
 * constructed.
 */
using System;

internal partial class AutoExecOnStartup
{
    public AutoExecOnStartup()
    {
        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
    }
}
