using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.UI;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Encapsulates the service controler and provides a way to control the 
	/// service asynchronously and poll its state while keeping the UI updated.
	/// </summary>
	public class Controller
	{
		/// <summary>
		/// Our real windows service controller.
		/// </summary>
		private readonly System.ServiceProcess.ServiceController sercon;

		/// <summary>
		/// The service's (for display purposes) name or "Service Not Registered"
		/// </summary>
		private string strDisplayName;

		/// <summary>
		/// For telling the main thread when we started and finished our work.
		/// </summary>
		private readonly ManualResetEvent eventThreadFinished;

		/// <summary>
		/// For reporting errors back to the main thread.
		/// </summary>
		private string strThreadErrorMsg;

		/// <summary>
		/// The desired new state.
		/// </summary>
		private ServiceControllerStatus statusDesired;

		/// <summary>
		/// Seconds to wait for service to start or stop.
		/// </summary>
		private int iServiceTimeoutSeconds;

		/// <summary>
		/// Contructor
		/// </summary>
		public Controller()
		{
			eventThreadFinished = new ManualResetEvent(false);
			// This class wraps the Service Controler class (remembers stuff).
			sercon = new System.ServiceProcess.ServiceController();
			// These are our defaults, set with SetService(): 
			iServiceTimeoutSeconds = 30;
		}

		/// <summary>
		/// Sets up the controller to work with a service.
		/// </summary>
		/// <param name="strMachineName">Machine to operate on (or "." for local machine).</param>
		/// <param name="strServiceName">Registered name of the service.</param>
		/// <param name="strDefaultDisplayName">Service's default display name.</param>
		/// <param name="iTimeoutSeconds">For starts and stops, how long to wait for service.</param>
		public void SetService(string strMachineName, string strServiceName, string strDefaultDisplayName, int iTimeoutSeconds)
		{
			try
			{
				// An empty machine name maps to "." for the local machine; null is passed through
				// as is.
				sercon.MachineName = strMachineName != string.Empty ? strMachineName : ".";
				this.sercon.ServiceName = strServiceName;
				strDisplayName = strDefaultDisplayName;
				// .DisplayName throws if the service isn't registered, so only read it
				// when the service can be reached.
				if (TestService())
				{
					strDisplayName = sercon.DisplayName;
				}
				iServiceTimeoutSeconds = iTimeoutSeconds;
			}
			catch (Exception e)
			{
				string message = string.Format("Caught exception while controlling service {0}", strDisplayName);
				EzTrace.ProcessTrace.Warning(message, e);
			}
		}

		/// <summary>
		/// Gets the service state.
		/// </summary>
		public ServiceControllerStatus State
		{
			get
			{
				// An unreachable or missing service reports Stopped instead of throwing.
				ServiceControllerStatus state = ServiceControllerStatus.Stopped;
				try
				{
					if (TestService())
					{
						sercon.Refresh();
						state = sercon.Status;
					}
				}
				catch (Exception e)
				{
					string message = string.Format("Caught exception while controlling service {0}", strDisplayName);
					EzTrace.ProcessTrace.Warning(message, e);
				}
				return state;
			}
		}

		/// <summary>
		/// Tests if you can communicate with the service. 
		/// </summary>
		/// <returns>True if service exists.</returns>
		/// <remarks>
		/// Use this when you need a quick way to find out if the service component is there.
		/// Works first time with SetService.
		/// </remarks>
		public bool TestService()
		{
			try
			{
				sercon.Refresh();
				// If you can't touch the status property (either call does this), 
				// then can't communicate (exception below). This is how we test.
				ServiceControllerStatus dummy = sercon.Status;
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Tests if you can communicate with the service. 
		/// </summary>
		/// <param name="strError">Out value, reason for not being able to communicate, if it can't.</param>
		/// <returns>True if service exists.</returns>
		/// <remarks>
		/// Use this version when you need a way to report why it's not working. 
		/// Otherwise, use the other version.
		/// </remarks>
		public bool TestService(ref string strError)
		{
			bool retVal = false;
			try
			{
				sercon.Refresh();
				ServiceControllerStatus dummy = sercon.Status;
				retVal = true;
			}
			catch (System.Security.SecurityException secException)
			{
				strError = string.Format("Insufficient permissions ({0})", secException.Message);
			}
			catch (InvalidOperationException invalidOperationException)
			{
				// This means service is not installed.
				strError = invalidOperationException.Message;
			}
			catch (Exception e)
			{
				strError = e.Message;
			}
			return retVal;
		}

		/// <summary>
		/// Test (and report) whether service can be controlled. Simplest version.
		/// </summary>
		/// <param name="formOwner">Owner form. Used for modal behavior, and can be null.</param>
		/// <param name="strCustomMessage">Custom message for top of report box. Can be null for standard msg.</param>
		/// <param name="strCustomTitle">Custom title for report box. Can be null for standard title.</param>
		/// <returns>False if service is not working.</returns>
		/// <remarks>
		/// Use this version when you need a simple way test and notify user if a service isn't working. 
		/// The other versions will give you more options.
		/// </remarks>
		public bool TestService(Form formOwner, string strCustomMessage, string strCustomTitle)
		{
			bool ret = TestService();
			if (!ret)
			{
				ServiceProblem(formOwner, strCustomMessage, strCustomTitle);
			}
			return ret;
		}

		/// <summary>
		/// Test (and prompt about) whether service can be controlled. Most complex version.
		/// </summary>
		/// <param name="formOwner">Owner form. Used for modal behavior, and can be null.</param>
		/// <param name="strCustomMessage">Custom message for top of prompt box. Can be null for standard msg.</param>
		/// <param name="strCustomQuestion">Custom question for bottom of prompt box. Can be null for standard question.</param>
		/// <param name="strCustomTitle">Custom title for prompt box. Can be null for standard title.</param>
		/// <returns>False if service is not working.</returns>
		/// <remarks>Use this version when you need a simple way test and notify user if a service isn't working. 
		/// The other versions will give you more options.</remarks>
		public bool TestService(Form formOwner, string strCustomMessage, string strCustomQuestion, string strCustomTitle)
		{
			bool ret = TestService();
			if (!ret)
			{
				ret = ServiceProblemPrompt(formOwner, strCustomMessage, strCustomQuestion, strCustomTitle);
			}
			return ret;
		}

		/// <summary>
		/// Report that the service can't be controlled. 
		/// </summary>
		/// <param name="formOwner">Owner form. Used for modal behavior, and can be null.</param>
		/// <param name="strCustomMessage">Custom message for top of report box. Can be null for standard msg.</param>
		/// <param name="strCustomTitle">Custom title for report box. Can be null for standard title.</param>
		public void ServiceProblem(Form formOwner, string strCustomMessage, string strCustomTitle)
		{
			string strError = "";
			// The result is ignored; the call only fills strError with the reason for the details
			// line.
			TestService(ref strError);
			string strMessage = String.Format("Unable to communicate with the {0} service.", this.strDisplayName);
			if (strCustomMessage != null)
			{
				strMessage = strCustomMessage;
			}
			string strTitle = "Service Problem";
			if (strCustomTitle != null)
			{
				strTitle = strCustomTitle;
			}
			MessageBoxPlus.Show(formOwner, String.Format("{0}\n\nDetails: {1}", strMessage, strError), strTitle);
		}

		/// <summary>
		/// Prompt the user regarding whether service can be controlled. 
		/// </summary>
		/// <param name="formOwner">Owner form. Used for modal behavior, and can be null.</param>
		/// <param name="strCustomMessage">Custom message for top of prompt box. Can be null for standard msg.</param>
		/// <param name="strCustomQuestion">Custom question for bottom of prompt box. Can be null for standard question.</param>
		/// <param name="strCustomTitle">Custom title for prompt box. Can be null for standard title.</param>
		/// <returns>True if user chooses to continue despite service problem.</returns>
		public bool ServiceProblemPrompt(Form formOwner, string strCustomMessage, string strCustomQuestion, string strCustomTitle)
		{
			string strError = "";
			TestService(ref strError);
			string strMessage = String.Format("Unable to communicate with the {0} service.", strDisplayName);
			if (strCustomMessage != null)
			{
				strMessage = strCustomMessage;
			}
			string strTitle = "Service Problem";
			if (strCustomTitle != null)
			{
				strTitle = strCustomTitle;
			}
			string strQuestion = String.Format(
				"You may continue although certain features may not be available or function properly.\n\nWould you like to ignore this problem and continue?");
			if (strCustomQuestion != null)
			{
				strQuestion = strCustomQuestion;
			}
			DialogResult result = MessageBoxPlus.Show(formOwner, String.Format("{0}\n\nDetails: {1}\n\n{2}", strMessage, strError, strQuestion), strTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			return (result == DialogResult.Yes);
		}

		/// <summary>
		/// Set the service state to started or stopped.
		/// </summary>
		/// <param name="state">ServiceControllerStatus.stopped or .started.</param>
		/// <returns>True if service is now in the actual state.</returns>
		/// <remarks>
		/// Starting or stopping the service happens asynchronously.  
		/// This version blocks until the service has started or stopped. It doesn't show progress.
		/// SetService() was used to set up the service for work.
		/// </remarks>
		public bool SetServiceState(ServiceControllerStatus state)
		{
			return SetServiceState(state, null);
		}

		/// <summary>
		/// Set the service state to started or stopped.
		/// </summary>
		/// <param name="state">ServiceControllerStatus.stopped or .started.</param>
		/// <param name="bProgressBar">True to show progress while waiting for service to start or stop.</param>
		/// <returns>True if service is now in the actual state.</returns>
		/// <remarks>
		/// Starting or stopping the service happens asynchronously. 
		/// This version blocks until the service has started or stopped. 
		/// SetService() was used to set up the service for work.
		/// </remarks>
		public bool SetServiceState(ServiceControllerStatus state, bool bProgressBar)
		{
			AppForm formProgress = null;
			if (bProgressBar)
			{
				formProgress = new AppForm();
			}
			if (formProgress != null)
			{
				formProgress.StartPosition = FormStartPosition.CenterScreen;
			}

			bool bRetVal = SetServiceState(state, formProgress);

			if (formProgress != null)
			{
				formProgress.Hide();
				formProgress.Dispose();
			}

			return bRetVal;
		}

		/// <summary>
		/// Set the service state to started or stopped.
		/// </summary>
		/// <param name="state">ServiceControllerStatus.stopped or .started.</param>
		/// <param name="formOwner">Owner form; show modal with service progress; or null for no progress.</param>
		/// <returns>True if service is now in the actual state.</returns>
		/// <remarks>Starting or stopping the service happens asynchronously. This version blocks until the service has started or stopped. 
		/// SetService() was used to set up the service for work.</remarks>
		public bool SetServiceState(ServiceControllerStatus state, Form formOwner)
		{
			string strErrorMsg = string.Empty;
			return SetServiceState(state, formOwner, ref strErrorMsg);
		}

		/// <summary>
		/// Set the service state to started or stopped.
		/// </summary>
		/// <param name="state">ServiceControllerStatus.stopped or .started.</param>
		/// <param name="formOwner">Owner form; show modal with service progress; or null for no progress.</param>
		/// <param name="strErrorMsg">Error message out.</param>
		/// <returns>True if service is now in the actual state.</returns>
		/// <remarks>Starting or stopping the service happens asynchronously. This version blocks until the service has started or stopped. 
		/// SetService() was used to set up the service for work.</remarks>
		public bool SetServiceState(ServiceControllerStatus state, Form formOwner, ref string strErrorMsg)
		{
			bool bRetVal = false;
			try
			{
				if (TestService())
				{
					statusDesired = state;
					sercon.Refresh();
					if (sercon.Status != statusDesired)
					{
						// A start is always tried; stop and pause are only tried when the service
						// accepts them, otherwise the final status check below returns false.
						if (statusDesired == ServiceControllerStatus.Running 
							|| (statusDesired == ServiceControllerStatus.Stopped && sercon.CanStop) 
							|| (statusDesired == ServiceControllerStatus.Paused && sercon.CanPauseAndContinue))
						{
							// The state change runs in a worker thread, and we wait for it to finish
							// BEFORE this thread queries the status again.

							// Note that we must still check the service state afterwards in the main UI thread so we can set
							// the bRetVal return value.
							strThreadErrorMsg = string.Empty;
							// The event must be reset before the worker starts, or a signal left
							// from an earlier call would end the wait at once.
							eventThreadFinished.Reset();
							Thread t = new Thread(SetServiceStatusThreaded);
							// The worker gets the caller's apartment state, which matters for COM
							// use on a UI thread.
							t.TrySetApartmentState(Thread.CurrentThread.GetApartmentState());
							t.IsBackground = true;
							t.Name = "ControllerServiceThead";
							t.Start();
							ProgressBox formProgress = null;
							if (formOwner != null)
							{
								formProgress = new ProgressBox(
									new TimeSpan(0, 0, 0, iServiceTimeoutSeconds),
									new TimeSpan(0, 0, 0, 0, 500),
									ProgressBox.TimeMode.HalfLife);
								if (statusDesired == ServiceControllerStatus.Running)
								{
									formProgress.Details = String.Format("Starting {0} service...", strDisplayName);
								}
								else
								{
									formProgress.Details = String.Format("Stopping {0} service...", strDisplayName);
								}
								formProgress.Show(formOwner);
								Application.DoEvents();
							}
							// Polls every 500 ms and pumps messages so the UI and progress box
							// stay responsive until the worker signals.
							while (!eventThreadFinished.WaitOne(500, false))
							{
								if (formProgress != null)
								{
									formProgress.TimerTick();
								}
								Application.DoEvents();
							}
							sercon.Refresh();
							bRetVal = sercon.Status == statusDesired;
							if (formOwner != null)
							{
								// formProgress is only created when formOwner is not null, so this
								// guard covers it; on success the box lingers 250 ms.
								formProgress.Hide(bRetVal, bRetVal ? 250 : 0);
								formOwner.Refresh();
								Application.DoEvents();
							}
						}
					}
					// The status is checked again here, so an already matching state returns true
					// without starting the worker.
					sercon.Refresh();
					bRetVal = sercon.Status == statusDesired;
				}
			}
			catch (Exception e)
			{
				string message = string.Format("Caught exception while controlling service {0}", strDisplayName);
				EzTrace.ProcessTrace.Warning(message, e);
			}
			// set the error message out to the thread message, or some default if there is none.
			if (!bRetVal)
			{
				// strThreadErrorMsg is only cleared when a worker is started, so an earlier call's
				// message can appear here when none ran.
				if (strThreadErrorMsg != string.Empty)
				{
					strErrorMsg = strThreadErrorMsg;
				}
				else
				{
					strErrorMsg = "No error details were provided.";
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Perform the service control on a separate thread.
		/// </summary>
		/// <remarks>
		/// Runs on a worker thread while the calling thread keeps the UI responsive and waits for it to finish.
		/// </remarks>
		protected void SetServiceStatusThreaded()
		{
			try
			{
				// The time spent on the start or stop call counts against the timeout, so the
				// total wait stays near iServiceTimeoutSeconds.
				DateTime beginTime = DateTime.Now;
				if (TestService())
				{
					sercon.Refresh();
					if (sercon.Status != statusDesired)
					{
						if (statusDesired == ServiceControllerStatus.Running)
						{
							// Start the service unless it is paused or pausing.
							if((sercon.Status == ServiceControllerStatus.Stopped) || 
							(sercon.Status == ServiceControllerStatus.StopPending) || 
							(sercon.Status == ServiceControllerStatus.Running) ||
							(sercon.Status == ServiceControllerStatus.StartPending))
							{
								// Start is also called when the service is already running or
								// pending.
								sercon.Start();
							}
							else
							{
								// The remaining states are the paused ones, so continue the service.
								sercon.Continue();
							}
						}
						else if (statusDesired == ServiceControllerStatus.Stopped)
						{
							sercon.Stop();
						}
						else if (statusDesired == ServiceControllerStatus.Paused)
						{
							sercon.Pause();
						}
						sercon.Refresh();
						DateTime endTime = DateTime.Now;
						TimeSpan elapsedTime = endTime.Subtract(beginTime);
						TimeSpan serviceTimeout = new TimeSpan(0, 0, 0, iServiceTimeoutSeconds);
						TimeSpan remainingWaitTime = serviceTimeout.Subtract(elapsedTime);   
						try
						{
							// When the call itself used up the timeout, no wait is done and no
							// timeout message is set; the caller's status check decides.
							if (remainingWaitTime.TotalSeconds > 0)
							{
								sercon.WaitForStatus(statusDesired, remainingWaitTime);
							}
						}
						catch (System.ServiceProcess.TimeoutException e)
						{
							this.strThreadErrorMsg = CreateErrorMessage(e);
						}
					}
				}
			}
			catch (System.ComponentModel.Win32Exception e)
			{
				this.strThreadErrorMsg = CreateErrorMessage(e);
			}
			catch (InvalidOperationException e)
			{
				this.strThreadErrorMsg = CreateErrorMessage(e);
			}
			catch (Exception e)
			{
				this.strThreadErrorMsg = CreateErrorMessage(e);
				string message = string.Format("Caught exception while controlling {0} service.", strDisplayName);
				EzTrace.ProcessTrace.Warning(message, e);
			}
			// Always signalled, even after a failure, so the waiting loop always ends.
			eventThreadFinished.Set();
		}

		/// <summary>
		/// Create an error message from an exception.
		/// </summary>
		/// <param name="e">Caught exception.</param>
		/// <returns>Simple user friendly error message.</returns>
		private string CreateErrorMessage(Exception e)
		{
			if (e.InnerException != null)
			{
				// The inner exception, when present, usually holds the Win32 reason, so its
				// message is preferred.
				return string.Format("{0}", e.InnerException.Message);
			}
			return string.Format("{0}", e.Message);
		}

		/// <summary>
		/// Tests a for a service (or service module) by name so you don't have to hardcode such things when dynamic
		/// situations like this can be called for.
		/// </summary>
		/// <param name="strMachineName">Machine to check (blank for local machine).</param>
		/// <param name="strServiceName">Registered service (module) name (not display name).</param>
		/// <param name="bIncludeDeviceDrivers">Whether to include device drivers in search.</param>
		/// <returns>True if the service (module) is registered with the Service Control Manager (SCM) on the requested machine.</returns>
		public static bool ServiceExists(string strMachineName, string strServiceName, bool bIncludeDeviceDrivers)
		{
			bool bRetVal = false;
			System.ServiceProcess.ServiceController[] arrayServiceController = null;
			// .NET Framework's array
			if (strMachineName != null && strMachineName.Length > 0)
			{
				arrayServiceController = ServiceController.GetServices(strMachineName);
			}
			else
			{
				arrayServiceController = ServiceController.GetServices();
			}
			// Compare this against all of the registered services on the requested machine.
			foreach (System.ServiceProcess.ServiceController serviceController in arrayServiceController)
			{
				// Service names are compared ignoring case.
				if (string.Compare(serviceController.ServiceName, strServiceName, true) == 0)
				{
					bRetVal = true;
					break;
				}
			}
			// The non-short-circuit & gives the same result as && here; devices are only searched
			// when no service matched.
			if (!bRetVal & bIncludeDeviceDrivers)
			{
				// Got to get the array again for devices.
				if (strMachineName != null && strMachineName.Length > 0)
				{
					arrayServiceController = ServiceController.GetDevices(strMachineName);
				}
				else
				{
					arrayServiceController = ServiceController.GetDevices();
				}
				// Compare against all the device drivers, too.
				foreach (System.ServiceProcess.ServiceController serviceController in arrayServiceController)
				{
					if (string.Compare(serviceController.ServiceName, strServiceName, true) == 0)
					{
						bRetVal = true;
						break;
					}
				}
			}
			return bRetVal;
		}
	}
}
