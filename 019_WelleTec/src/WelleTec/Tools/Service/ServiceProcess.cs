using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Collections;
using System.Threading;

using static WelleTec.Tools.Diagnostics.EzTrace;

namespace WelleTec.Tools.Service
{
    /// <summary>
    /// The base class for all service threads.
    /// </summary>
    public abstract class ServiceProcess
    {
        /// <summary>
        /// Volatile so that State, read outside the lock, sees the latest value. Only the
        /// constructor and DoCommandInternal, under the lock, ever write it.
        /// </summary>
        volatile ServiceControllerStatus state;			// state of the process object

        protected string strProcessName;    // optional name of process being mangaged
        /// <summary>
        /// Left false unless a derived class sets it.
        /// </summary>
        protected bool bCritical;				// whether this process is critical and should affect service status

        Manager manager;						// pointer to parent service object

        /// <summary>
        /// The stop and pause events are manual-reset, so they stay signalled for every later check
        /// until OnStart or OnResume resets them.
        /// </summary>
        protected ManualResetEvent eventStop;	// event triggered to stop the object
        protected ManualResetEvent eventPause;	// event triggered to pause the object
        /// <summary>
        /// Resume and paused are auto-reset, so each Set releases one waiter and is then consumed.
        /// </summary>
        protected AutoResetEvent eventResume;	// event triggered to resume the pausedobject
        protected AutoResetEvent eventPaused;	// event triggered to indiciate the object is paused



        /// <summary>
        /// Initializes a new <see cref="ServiceProcess"/> instance.
        /// </summary>
        public ServiceProcess()
        {
            // put us in a semi-stopped state
            state = ServiceControllerStatus.Stopped;
            // and initialize our data
            strProcessName = "";

            // initalize our status events
            eventStop = new ManualResetEvent(false);
            eventPause = new ManualResetEvent(false);
            eventResume = new AutoResetEvent(false);
            eventPaused = new AutoResetEvent(false);
        }

        /// <summary>
        /// Sets the <see cref="ServiceProcess.Manager">Manager</see> for this object's service.
        /// </summary>
        /// <param name="newManager">Pointer to the object's parent
        /// <see cref="Manager">Manager</see>.</param>
        public virtual void SetManager(Manager newManager)
        {
            manager = newManager;
        }

        /// <summary>
        /// Returns a pointer to the object's parent <see cref="Manager"/> object.
        /// </summary>
        public Manager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Sets the state of the service to one of the standard service states.
        /// </summary>
        /// <param name="stateDesired">The state to put the object in.</param>
        /// <remarks>
        /// <para>The state parameter must be one of the following values:
        /// <list type="bullet">
        /// <item>Paused</item>
        /// <item>Running</item>
        /// <item>Stopped</item>
        /// </list> The Pending states are only accepted as valid state values from
        /// the internal implementation classes of this type.
        /// </para>
        /// </remarks>
        public void SetState(ServiceControllerStatus stateDesired)
        {
            // Running from Stopped means Start; from any other state it means Resume. Resume only
            // acts on Paused, so Running to Running does nothing.
            if (stateDesired == ServiceControllerStatus.Running)
            {
                if (State == ServiceControllerStatus.Stopped)
                    DoCommand(ManagerCommand.Start);
                else
                    DoCommand(ManagerCommand.Resume);
            }
            else if (stateDesired == ServiceControllerStatus.Paused)
                DoCommand(ManagerCommand.Pause);
            else if (stateDesired == ServiceControllerStatus.Stopped)
                DoCommand(ManagerCommand.Stop);
        }

        /// <summary>
        /// Performs a standard command against the object.
        /// </summary>
        /// <param name="command">Once of the standard commands.</param>
        /// <returns><b>false</b> another required success action failed</returns>
        public bool DoCommand(ManagerCommand command)
        {
            // Returns false only when OnStart returns false or a handler throws. A command that
            // does not fit the current state is skipped and still returns true.
            return DoCommandInternal((int)command);
        }

        /// <summary>
        /// Performs a custom command of the object.
        /// </summary>
        /// <param name="iCommand">Command ID.</param>
        public void DoCustomCommand(int iCommand)
        {
            // The result is dropped, so callers cannot see a failure here.
            DoCommandInternal(iCommand);
        }

        private bool DoCommandInternal(int iCommand)
        {
            bool success = true;	// true if the service process was able to successfully obey
            // the command

            // ensure our state does not change when we're executing a command
            lock (this)
            {
                // The lock serializes commands so pending states never overlap. OnPause holds it
                // until a worker calls CheckPause, and every other command waits until then.
                try
                {
                    // determine the command
                    switch (iCommand)
                    {
                        case (int)ManagerCommand.Start:
                            if (State == ServiceControllerStatus.Stopped)
                            {
                                // If OnStart returns false or throws, the state stays
                                // StartPending. A later Start is then ignored until a Stop brings
                                // it back to Stopped.
                                state = ServiceControllerStatus.StartPending;

                                // start
                                success = OnStart();

                                // set our return code
                                state = success ? ServiceControllerStatus.Running : state;
                            }
                            break;

                        case (int)ManagerCommand.Stop:
                            // Stop is accepted from any state other than Stopped, including a
                            // pending state left by a failure.
                            if (State != ServiceControllerStatus.Stopped)
                            {
                                state = ServiceControllerStatus.StopPending;

                                // call the virtual function that will actually do the work
                                OnStop();

                                // notify our state object that we've exitted
                                state = ServiceControllerStatus.Stopped;
                            }

                            break;

                        case (int)ManagerCommand.Pause:
                            // Pause is only accepted while Running.
                            if (State == ServiceControllerStatus.Running)
                            {
                                state = ServiceControllerStatus.PausePending;

                                // call the virtual function that will actually do the work
                                OnPause();

                                // notify our state object that we've pauseed
                                state = ServiceControllerStatus.Paused;
                            }

                            break;

                        case (int)ManagerCommand.Resume:
                            if (State == ServiceControllerStatus.Paused)
                            {
                                state = ServiceControllerStatus.ContinuePending;

                                // call the virtual function that will actually do the work
                                OnResume();

                                // notify our state object that we've resumed
                                state = ServiceControllerStatus.Running;
                            }

                            break;

                        default:
                            // Custom commands reach OnCustomCommand in every state except Stopped,
                            // including Paused and the pending states.
                            if (State != ServiceControllerStatus.Stopped)
                                OnCustomCommand(iCommand);
                            else
                                System.Diagnostics.Trace.WriteLine(string.Format("Custom command {0} cannot be processed because service process is stopped.",
                                    iCommand));

                            break;
                    }

                }
                catch (Exception e)
                {
                    // Codes of 128 and above are custom commands and are printed as numbers. Lower
                    // codes are shown by their ManagerCommand name.
                    string strCommand = iCommand < (int)ManagerCommand.FirstCustom ? ((ManagerCommand)iCommand).ToString() : iCommand.ToString();
                    string strMessage = String.Format("Problem executing command '{0}'", strCommand);
                    ServiceTrace.Error(strMessage, e);
                    // Exceptions are logged and turned into false, never rethrown. The state keeps
                    // the pending value set before the handler ran.
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Called by internal methods to allow the object an opportunity to pause.
        /// </summary>
        public void CheckPause()
        {
            // A zero timeout polls without blocking. While the pause event is set, signalling
            // paused lets OnPause return, and the worker then blocks here.
            if (eventPause.WaitOne(0, false))
            {
                eventPaused.Set();
                // The stop event is included so that a Stop also releases a paused worker. Callers
                // must check stop afterwards.
                WaitHandle.WaitAny(new WaitHandle[] { eventResume, eventStop });
            }
        }

        /// <summary>
        /// Called by internal object methods to test whether the object should stop.
        /// </summary>
        /// <returns><b>true</b> if the object is being stopped.</returns>
        public bool CheckStop()
        {
            return (eventStop.WaitOne(0, false));
        }

        /// <summary>
        /// Called by internal object methods to test whether the object should stop
        /// or pause.
        /// </summary>
        /// <returns><b>true</b> if the object is being stopped. <b>false</b> otherwise</returns>
        public bool CheckStopAndPause()
        {
            bool bStop = CheckStop();
            if (!bStop)
            {
                CheckPause();
                // Checked again because the worker may have been released by Stop rather than by
                // Resume.
                bStop = CheckStop();
            }

            return bStop;
        }

        /// <summary>
        /// Called by internal object methods to test whether the object should stop or pause, while waiting a maximum amount of time for that to happen.
        /// </summary>
        /// <param name="maxWait">Maximum time to look for.</param>
        /// <returns><b>true</b> if the object is being stopped. <b>false</b> otherwise</returns>
        /// <remarks>Always invokes <c>CheckPause()</c> if <paramref name="maxWait"/> is greater than or equal to 0. This will allow stop/pause to proceed, if appropriate.</remarks>
        public bool CheckStopAndPause(TimeSpan maxWait)
        {
            // Negative spans, including the -1 ms infinite value, become zero. This call therefore
            // polls and can never wait forever.
            if (maxWait < TimeSpan.Zero)
                maxWait = TimeSpan.Zero;

            // When both events are set, WaitAny returns the lowest index, so a pause (0) is
            // handled before a stop (1).
            switch (WaitHandle.WaitAny(new WaitHandle[] { eventPause, eventStop }, maxWait, false))
            {
                case WaitHandle.WaitTimeout:
                default:
                    return false;

                // The pause handshake finishes first; a Resume or a Stop releases it, so stop is
                // checked afterwards.
                case 0:
                    CheckPause();
                    return CheckStop();

                case 1:
                    return CheckStop();
            }
        }


        #region Internal Implementation Methods

        // The internal implementation classes of this type do not need to be
        // aware of the inherited internal methods

        /// <summary>
        /// Start pathway of the object.
        /// </summary>
        protected virtual bool OnStart()
        {
            // Needs SetManager first. Otherwise this throws, and DoCommandInternal catches it and
            // reports the Start as failed.
            manager.RequestAdditionalTime();

            // clear our events
            eventStop.Reset();
            // Clears a stop or pause left set by an earlier run; otherwise a restarted worker
            // would stop or pause at once.
            eventPause.Reset();

            // An override returning false leaves the object in StartPending.
            return (true);
        }

        /// <summary>
        /// Stop pathway of the object.
        /// </summary>
        protected virtual void OnStop()
        {
            // set the shutdown flag & the event alert tells timer to kill itself
            eventStop.Set();
        }

        /// <summary>
        /// Pause pathway of the object.
        /// </summary>
        protected virtual void OnPause()
        {
            // set the event alert to notify the service's timer to quit doing work
            eventPause.Set();
            // Blocks until a worker calls CheckPause. With no worker polling, Pause never returns.
            eventPaused.WaitOne();
        }

        /// <summary>
        /// Resume pathway of the object.
        /// </summary>
        protected virtual void OnResume()
        {
            // clear the event so the user must re-pause us
            eventPause.Reset();

            // set the event alert to have the timer resume work
            eventResume.Set();
        }

        /// <summary>
        /// Custom command passthrough method.
        /// </summary>
        protected virtual void OnCustomCommand(int iCommand)
        {
        }

        #endregion

        #region Internal process status change methods

        // The internal implementation classes of this type do not need to be
        // aware of the inherited internal methods.

        /// <summary>
        /// Invoked when the process needs to perform installation tasks.  A processes utilizing
        /// this method should save all state information into the passed dictionary.
        /// </summary>
        /// <param name="dictState">Read/Write state dictionary where process should store
        /// install-time state.</param>
        public virtual void Install(IDictionary dictState) { }

        /// <summary>
        /// Invoked when the process needs to perform installation commit tasks.
        /// </summary>
        /// <param name="dictState">Read-only state dictionary.</param>
        public virtual void Commit(IDictionary dictState) { }

        /// <summary>
        /// Invoked when the process needs to perform rollback tasks.
        /// </summary>
        /// <param name="dictState">Read-only state dictionary.</param>
        public virtual void Rollback(IDictionary dictState) { }

        /// <summary>
        /// Invoked when the process needs to perform uninstall tasks.
        /// </summary>
        /// <param name="dictState">Read-only state dictionary.</param>
        public virtual void Uninstall(IDictionary dictState) { }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the current state of the object.
        /// </summary>
        public ServiceControllerStatus State
        {
            get { return state; }
        }

        /// <summary>
        /// Returns whether the object is a critical part of the service.
        /// </summary>
        public bool Critical
        {
            get { return bCritical; }
        }

        /// <summary>
        /// Returns the service process complete name, of the form &lt;service name&gt;
        /// [&lt;specific name&gt;].
        /// </summary>
        public string DisplayName
        {
            // Needs a manager. An empty process name adds nothing; "Svc" plus "Inbound" gives "Svc
            // Inbound".
            get { return manager.ServiceDisplayName + (String.IsNullOrEmpty(strProcessName) ? "" : " " + strProcessName); }
        }

        #endregion
    }

    /// <summary>
    /// The exception that is thrown when a <see cref="ServiceProcess"/> object is instructed to stop itself.
    /// </summary>
    public class ServiceProcessStopped : ApplicationException
    {
        /// <summary>
        /// A parameterless throw carries this fixed message.
        /// </summary>
        public ServiceProcessStopped() : base("Service process interrupted by stop command.") { }
        public ServiceProcessStopped(string message) : base(message) { }
        public ServiceProcessStopped(string message, Exception inner) : base(message, inner) { }
        public ServiceProcessStopped(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

}
