using System;
using System.Threading;

namespace Fax.Suite.Tests
{
    /// <summary>Runs a test's WinForms part on its own STA thread and rethrows what failed there.</summary>
    static class Sta
    {
        internal static void Run(Action action)
        {
            Exception error = null;
            var thread = new Thread(() => { try { action(); } catch (Exception ex) { error = ex; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception("UI thread failed", error);
        }
    }
}
