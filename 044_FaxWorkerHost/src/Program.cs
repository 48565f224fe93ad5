namespace Fax.WorkerHost
{
    using Fax.Applications;
    using Fax.Reflection;
    using Fax.StandardServices;
    using System;

    /// <summary>
    /// Runs the worker host (the "WorkerHost" service) from the command line: loads the worker plug-ins found in
    /// the current folder, starts their feeds, and shuts down on Enter or at the end of input.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            StandardServicesHelper.RegisterStandardServices();
            StandardServicesHelper.RegisterConsoleListener();

            // Plug-ins are looked for in the current folder. Fax.Imaging, which the host takes its STA scheduler
            // from, holds none, and its WPF types do not load where WPF is missing.
            ApplicationServices.Register<IComposablePartCatalogFactory>(new FolderPartCatalogFactory { NamesToIgnore = { "Fax.Imaging." } });

            WorkerHost host = new WorkerHost();
            WorkerHostContext.Host = host;
            host.Initialize();
            host.Start();

            Console.WriteLine("Worker host {0}; press Enter to stop.", host.Status);
            Console.ReadLine();

            host.Shutdown();
            Console.WriteLine("Worker host {0}.", host.Status);
        }
    }
}
