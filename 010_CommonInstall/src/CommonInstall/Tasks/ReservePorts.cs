/*
 * Reserves TCP port ranges for the product's services. The preflight step reads the reservation
 * status into a field that the evaluate step then uses. Reservation runs only when ports are not
 * reserved and the mode is Automatic; an Error status is treated as Complete. A failure while
 * reserving is logged as a warning and added to the manager's non-critical errors instead of
 * stopping the install. The nested settings class takes the mode from the command line or from a
 * wizard page.
 */
using System;
using System.Collections.Generic;

using CommonInstall.Pages;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Text;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Tasks
{
	public class ReservePorts : InstallTask
	{
		private static readonly Localizer loc = new Localizer();

		/// <summary>
		/// Set only by OnPreflight. OnEvaluate reads it, so preflight must run first.
		/// </summary>
		private ReservedPortsStatus status;
		private InstallMsmqSettings mySettings = new InstallMsmqSettings();

		public ReservePorts()
		{
			Name = loc.Get("Name", "Reserve Network Ports ");
			Description = loc.Get("Description", "Reserve network ports for WelleTec services.");
		}


		protected override TaskWizard.TaskSettings MySettings
		{
			get
			{
				return mySettings;
			}
			set
			{
				// Casting to the nested settings type throws InvalidCastException for any other
				// TaskSettings.
				mySettings = (InstallMsmqSettings) value;
			}
		}


		protected override bool OnPreflight()
		{
			status = ReservedPorts.GetStatus();
			// Returns true only for NotReserved or Error.
			return status == ReservedPortsStatus.NotReserved || status == ReservedPortsStatus.Error;
		}

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			switch (status)
			{
				case ReservedPortsStatus.Error:
					return TaskWizard.TaskVerdict.Complete;
				case ReservedPortsStatus.Reserved:
					return TaskWizard.TaskVerdict.Complete;
				case ReservedPortsStatus.NotReserved:
					// When ports are not reserved, reservation runs only if the user or command
					// line chose Automatic mode.
					if(mySettings.Mode == PortReservationMode.Automatic)
					{
						return TaskWizard.TaskVerdict.Run;
					}
					return TaskWizard.TaskVerdict.Complete;
				default:
					throw new Exception(string.Format("Unsupported ReservedPortsStatus value '{0}'.", status));
			}
		}


		protected override void OnRun (TaskWizard.ITaskFeedback feedback)
		{
			base.OnRun (feedback);
			
			feedback.Message = loc.Get("ProgressMessage", "Reserving TCP/IP Ports");

			try
			{
				ReservedPorts.Reserve (Manager.Log);
			}
			catch (Exception ex)
			{
				// The localized format's {0} receives the exception message.
				Manager.Log.Warning(string.Format(loc.Get("ReservePortsErrorLog", "Unable to reserve TCP ports: {0}"), ex.Message));

				string errorSummary = loc.Get("ReservePortsErrorSummary", "Problem reserving ports.");
				string errorDetails = string.Format(loc.Get("ReservePortsErrorDetails", "{0}  For instructions on reserving ports for WelleTec, see the WelleTec Installation Guide."), ex.Message);
				// The user-facing details travel as the inner exception of the summary exception.
				Manager.NonCriticalErrors.Add(new Exception(errorSummary, new Exception(errorDetails)));
			}

		}

		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			return mySettings.Pages(sequence);
		}

		public class InstallMsmqSettings : TaskWizard.TaskSettings
		{
			private bool completed;
			private PortReservationMode mode;
			private ReservePortsPage reservePage;

			public bool Completed
			{
				get
				{
					return completed;
				}
			}

			public PortReservationMode Mode
			{
				get
				{
					return mode;
				}
				set
				{
					this.mode = value;
				}
			}

			public override void Parse(string[] args)
			{
				base.Parse(args);

				// The current mode is passed as the default, so it is kept when the option is
				// absent.
				this.mode = CommandLine.GetOptionValue(args, "portReservationMode", this.mode);
			}

			/// <summary>
			/// Iterator: the page is created once and reused, so its state survives going back and
			/// forth. The code after the yield runs only when the sequence asks for the next item.
			/// A Back result stops without copying the mode; any other result reads the page's mode
			/// and marks the settings completed.
			/// </summary>
			public IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
			{
				if (reservePage == null)
				{
					reservePage = new ReservePortsPage(ReservedPorts.WelleTecRanges, mode);
				}
				yield return reservePage;
				if (sequence.MostRecentResult == WizardResult.Back)
				{
					yield break;
				}
				mode = reservePage.Mode;
				completed = true;
			}
		}
	}
}
