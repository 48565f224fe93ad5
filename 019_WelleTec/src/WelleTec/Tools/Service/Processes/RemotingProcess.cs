/*
 * Hosts .NET Remoting services as a service process. On start it registers the subclass's services
 * once, loads remoting settings from the AppDomain's configuration file, and creates one channel
 * per ChannelDesc, keeping them in m_lsChannels. Stopping or pausing unregisters those channels,
 * and resuming creates them again. In diagnostics mode it first sets the service with the
 * manager's name to Stopped.
 */
using System;
using System.ServiceProcess;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Collections;
using System.Threading;

using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Service;

namespace WelleTec.Tools.Service.Processes
{
    [CLSCompliant(false)]
    public abstract class RemotingProcess : ServiceProcess
    {
        /// <summary>
        /// Type must have a constructor taking the port as its only argument, since channels are
        /// built with Activator.CreateInstance.
        /// </summary>
        public class ChannelDesc
        {
            private Type m_type = null;
            private string m_strName = "";
            private int m_iPort = -1;

            public ChannelDesc(string strName, Type type, int iPort)
            {
                m_strName = strName;
                m_type = type;
                m_iPort = iPort;
            }

            public string Name
            {
                get { return m_strName; }
            }

            public Type Type
            {
                get { return m_type; }
            }

            public int Port
            {
                get { return m_iPort; }
            }
        }

        public static WelleTec.Tools.Diagnostics.EzTrace trace = new WelleTec.Tools.Diagnostics.EzTrace("RemotingProcess", "Remoting Process");

        private bool m_bRegistered = false;
        private ArrayList m_lsChannels = null;

        /// <summary>
        /// Return true once registration has succeeded; Register calls this again on each start
        /// until it does.
        /// </summary>
        public abstract bool RegisterServices();
        /// <summary>
        /// Every element must be a ChannelDesc, because StartServicingRequests casts each one in
        /// its foreach.
        /// </summary>
        public abstract ICollection GetChannelDescs();

        #region overrides

        protected override bool OnStart()
        {
            bool bEnabled = true;

            if (bEnabled)
            {
                trace.Info(string.Format("{0} starting.", strProcessName));

                base.OnStart();

                // The service with this name on the configured host is set to Stopped before
                // channels are opened.
                if (this.Manager.State.Diagnostics)
                    SetServiceState(ServiceControllerStatus.Stopped);

                StartServicingRequests();

                trace.Info(string.Format("{0} started successfully.", strProcessName));
            }
            else
            {
                trace.Info(string.Format("{0}: is currently disabled.", Manager.ServiceDisplayName));
            }


            return bEnabled;
        }

        protected override void OnPause()
        {
            trace.Info(string.Format("{0} pausing.", strProcessName));

            PauseServicingRequests();

            trace.Info(string.Format("{0} paused successfully.", strProcessName));
        }

        protected override void OnResume()
        {
            trace.Info(string.Format("{0} resuming.", strProcessName));

            ResumeServicingRequests();

            trace.Info(string.Format("{0} resumed successfully.", strProcessName));
        }

        protected override void OnStop()
        {
            trace.Info(string.Format("{0} stopping.", strProcessName));

            StopServicingRequests();
            base.OnStop();

            trace.Info(string.Format("{0} stopped successfully.", strProcessName));
        }

        #endregion

        /// <summary>
        /// Builds a Controller for the manager's host, service name and timeout, tests that it can
        /// be controlled, then requests the state. Failures only produce warnings, so starting
        /// continues either way.
        /// </summary>
        private void SetServiceState(ServiceControllerStatus state)
        {
            Controller c = new Controller();
            c.SetService(Manager.State.ServiceHostName, Manager.ServiceName, Manager.ServiceDisplayName, Manager.State.ServiceTimeout);

            string strMsg = "";
            bool bSuccess = c.TestService(ref strMsg);

            if (bSuccess)
            {
                bSuccess = c.SetServiceState(state);

                if (bSuccess)
                {
                    trace.Info(string.Format("Service '{0}' is now {1}", Manager.ServiceName, c.State.ToString()));
                }
                else
                {
                    trace.Warning(string.Format("Service '{0}' did not respond in a timely manner.", Manager.ServiceName));
                }
            }
            else
            {
                trace.Warning(string.Format("Service '{0}' cannot be controlled: {1}", Manager.ServiceName, strMsg));
            }
        }

        /// <summary>
        /// Logs the formatted exception and returns an ApplicationException wrapping it, for the
        /// caller to throw.
        /// </summary>
        private Exception TraceAndRepackage(string strMsg, Exception exSrc)
        {
            trace.Error(EzTrace.FormatException(strMsg, exSrc, true));
            return new ApplicationException(strMsg, exSrc);
        }

        public void Register()
        {

            // Registration happens at most once per instance; a false result leaves the flag
            // clear, so the next start tries again.
            if (!m_bRegistered)
                m_bRegistered = RegisterServices();
        }

        public void StartServicingRequests()
        {
            Register();
            // Existing channels are unregistered before new ones are made, so a restart does not
            // register the same channels twice.
            StopServicingRequests();
            try
            {
                string strConfig = Thread.GetDomain().SetupInformation.ConfigurationFile;

                trace.Verbose(string.Format("Reading configuration properties from config file \"{0}\".", strConfig));

                // Applies the remoting section of the configuration file; false leaves
                // ensureSecurity off.
                RemotingConfiguration.Configure(strConfig, false);
                // Logs whether exceptions sent to non-local callers are filtered, by passing false
                // as isLocalRequest.
                trace.Verbose(string.Format("Remoting exceptions return {0} information.",
                    RemotingConfiguration.CustomErrorsEnabled(false) ? "filtered" : "complete"));

                m_lsChannels = new ArrayList();

                foreach (ChannelDesc desc in GetChannelDescs())
                {
                    // A desc with type TcpChannel and port 8085 yields new TcpChannel(8085); it is
                    // registered with channel security off.
                    IChannel channel = (IChannel)Activator.CreateInstance(desc.Type, new object[] { desc.Port });
                    ChannelServices.RegisterChannel(channel, false);
                    // Each channel is recorded right after registering, so StopServicingRequests
                    // can remove it and the error message can count it.
                    m_lsChannels.Add(channel);
                }

            }
            catch (Exception ex)
            {
                

                string strMsg = "Error starting request servicing";
                // Channels registered before the error stay registered; the message then ends like
                // "Note 2 were registered and are active".
                if (m_lsChannels != null && m_lsChannels.Count > 0)
                    strMsg += "\nNote " + m_lsChannels.Count +
                    " were registered and are active";
                
                throw TraceAndRepackage(strMsg, ex);
            }
        }

        public void PauseServicingRequests()
        {
            StopServicingRequests();
        }

        public void ResumeServicingRequests()
        {
            StartServicingRequests();
        }

        /// <summary>
        /// Unregisters every recorded channel and clears the list. A null list means nothing is
        /// open, so repeated calls do nothing.
        /// </summary>
        public void StopServicingRequests()
        {
            try
            {
                if (m_lsChannels != null)
                {
                    // Unregister existing channels
                    foreach (IChannel channel in m_lsChannels)
                        ChannelServices.UnregisterChannel(channel);

                    m_lsChannels = null;
                }
            }
            catch (Exception ex)
            {
                string strMsg = "Error stopping request servicing";
                // If unregistering throws, the list is kept whole, so the count includes channels
                // already removed before the failure.
                if (m_lsChannels != null && m_lsChannels.Count > 0)
                    strMsg += "\nNote " + m_lsChannels.Count +
                    " were not unregistered and are still active";
                
                throw TraceAndRepackage(strMsg, ex);
            }
        }
    }
}
