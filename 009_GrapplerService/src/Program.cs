/*
 * Runs the Grapple services in a console process until Ctrl+C. Main takes the address from
 * GrappleServiceAddress.Current and passes it to Open. Open builds one WcfHost per service
 * contract through Create, raises the thread-pool minimum for that many hosts and only then opens
 * them. Main then waits on an event that the Ctrl+C handler sets, and closes every host before
 * returning 0.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Fax.Wcf;
using Grappler;

namespace GrapplerService
{
    /// <summary>
    /// Console start of the Grapple services: each service is hosted through WcfHost at the address of the
    /// "GrappleServiceUri" setting (GrappleServiceAddress, which the Grapple clients read too) until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = GrappleServiceAddress.Current;
            var hosts = Open(address);
            Console.WriteLine("Grapple services listening at {0} ({1} services). Press Ctrl+C to stop.", address, hosts.Count);
            var stop = new ManualResetEvent(false);
            // Setting e.Cancel stops Ctrl+C from ending the process, so WaitOne returns and the
            // hosts below get closed.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            foreach (var host in hosts)
                host.Close();
            return 0;
        }

        /// <summary>
        /// Returns the hosts already opened, in list order; the caller owns them and must close
        /// them, as Main does.
        /// </summary>
        public static List<IWcfHost> Open(Uri address)
        {
            var hosts = new List<IWcfHost>
            {
                Create<IGrappleAccountService, GrappleAccountService>(address),
                Create<IGrappleBillingCodeService, GrappleBillingCodeService>(address),
                Create<IGrappleContactService, GrappleContactService>(address),
                Create<IGrappleDocumentService, GrappleDocumentService>(address),
                Create<IGrappleDocumentActivityService, GrappleDocumentActivityService>(address),
                Create<IGrappleDocumentFolderService, GrappleDocumentFolderService>(address),
                Create<IGrappleFileService, GrappleFileService>(address),
                Create<IGrappleLibraryDocumentService, GrappleLibraryDocumentService>(address),
                Create<IGrapplePrinterService, GrapplePrinterService>(address),
                Create<IGrappleResourceService, GrappleResourceService>(address),
                Create<IGrappleSendService, GrappleSendService>(address),
                Create<IGrappleSettingsService, GrappleSettingsService>(address),
                Create<IGrappleTagService, GrappleTagService>(address),
                Create<IGrappleTagDefinitionService, GrappleTagDefinitionService>(address),
                Create<IGrappleTemplateService, GrappleTemplateService>(address),
                Create<IGrappleUserService, GrappleUserService>(address)
            };
            // Under Mono each open service keeps pool threads waiting for its requests: leave enough for the calls.
            ThreadPool.GetMinThreads(out var workers, out var completionPorts);
            // With the 16 hosts listed above, the worker minimum becomes at least 4 × 16 = 64. A
            // higher current minimum stays as it is, and the completion-port minimum is passed
            // back unchanged.
            ThreadPool.SetMinThreads(Math.Max(workers, 4 * hosts.Count), completionPorts);
            foreach (var host in hosts)
                host.Open();
            return hosts;
        }

        /// <summary>
        /// Only the scheme, port and host of the address reach the WcfHost; its path is not passed
        /// on.
        /// </summary>
        private static IWcfHost Create<TContract, TService>(Uri address)
        {
            return new WcfHost<TContract>(typeof(TService), address.Scheme, address.Port) { Host = address.Host };
        }
    }
}
