/*
 * Stops and restarts the installed services around install steps. GetInstalledServices lists the
 * services for a server and keeps only those that exist. Start and Stop refresh each entry within
 * the timeout, then act only on services that are Stopped or Running respectively, logging each
 * action to the shared service trace.
 */
namespace WelleTec.Install
{
	using System;

	using global::WelleTec.Tools.Configuration;
	using global::WelleTec.Tools.Diagnostics;
    using global::System.Runtime.InteropServices;

    [ComVisible( false )]
    public class InstalledProcessController
	{
        [ComVisible( false )]
        public static ProcessInfoCollection GetInstalledServices( String welleTecServerName )
        {
            WelleTecServiceInfos rfsi = new WelleTecServiceInfos( welleTecServerName );
            // Entries for services that are not actually present are filtered out, so Start and
            // Stop never act on them.
            return rfsi.GetAllInstalledServices().GetExistingServices();
        }

        [ComVisible( false )]
        public static void Start( ProcessInfoCollection processes, TimeSpan timeout, bool restore )
        {
            foreach ( ProcessInfo pi in processes )
            {
                // Refreshing first makes the status check reflect the service's current state, not
                // a stale snapshot.
                pi.Refresh( timeout );

                if ( pi.Status == ProcessInfoStatus.Stopped )
                {
                    // Only the log text depends on this check, and the restore flag is passed on
                    // to pi.Start below.
                    if ( restore && pi.StatusBeforeStop == ProcessInfoStatus.Running )
                    {
                        EzTrace.ServiceTrace.Info( String.Format( "{0}: REStarting ", pi.DisplayName ) );
                    }
                    else
                    {
                        EzTrace.ServiceTrace.Info( String.Format( "{0}: Starting. ", pi.DisplayName ) );
                    }

                    pi.Start( restore, timeout );
                }

                EzTrace.ServiceTrace.Verbose( String.Format( "{0}: status = {1}", pi.DisplayName, pi.Status ) );
            }
        }

        [ComVisible( false )]
        public static void Stop( ProcessInfoCollection processes, TimeSpan timeout )
        {
            foreach ( ProcessInfo pi in processes )
            {
                pi.Refresh( timeout );

                if ( pi.Status == ProcessInfoStatus.Running )
                {
                    EzTrace.ServiceTrace.Info( String.Format( "{0}: Stoping. ", pi.DisplayName ) );
                    // Services that are already stopped or in another state are left alone, and
                    // only their status is logged.
                    pi.Stop( timeout );
                }

                EzTrace.ServiceTrace.Verbose( String.Format( "{0}: status = {1}", pi.DisplayName, pi.Status ) );
            }
        }        
	}
}
