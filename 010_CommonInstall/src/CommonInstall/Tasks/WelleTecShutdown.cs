/*
 * Stops running WelleTec services and applications, and IIS when required, so an install can
 * proceed. OnPreflight, Pages and OnEvaluate call CacheProcesses, which builds the process list
 * once, syncs the IIS entry and refreshes states; IsAnythingToShutdown then counts what still
 * runs. A nested settings object walks the user through up to three shutdown pages and grants
 * AllowShutdown only when the user moves forward past the last slot, or through the command line.
 * OnEvaluate turns that grant into Run, or else RequiresUserAction. OnRun stops every running
 * entry.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

using TaskWizard;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;
using WelleTec.Tools.Web;
using WelleTec.Tools.Text;

using CommonInstall.Features;
using CommonInstall.Pages;
using CommonInstall.Tasks.Configuration;

namespace CommonInstall.Tasks
{
    public class WelleTecShutdown : CommonInstallTask
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();
        private static readonly string NotNeededText = loc.Get("NotNeeded", "Not Required");
        private static readonly string MustShutdownText = loc.Get("MustShutdown", "Required");

        #endregion // Localization

        #region Variables

        /// <summary>
        /// Off by default. Once Enabled sets it true it stays true. While it is off, OnPreflight
        /// returns false and OnEvaluate returns Complete.
        /// </summary>
        private bool enabled = false;
        /// <summary>
        /// Changed only through IncludeIIS, so it keeps the highest level any caller asks for.
        /// </summary>
        private WelleTecShutdownIISInclusion includeIis = WelleTecShutdownIISInclusion.NotIncluded;

        #endregion // Variables

        #region WelleTecShutdownSettings Class

        /// <summary>
        /// Holds the shutdown permission and drives the shutdown pages. SetManager must run before
        /// Pages, because Pages dereferences the manager, process list and IIS entry stored there,
        /// and all three start out null.
        /// </summary>
        private class WelleTecShutdownSettings : TaskSettings
        {
            #region Constructor

            public WelleTecShutdownSettings()
            {
            }

            #endregion // Constructor

            #region AllowShutdown Property

            public bool AllowShutdown
            {
                get { return this.allowShutdown; }
            }

            #region allowShutdown Variable

            private bool allowShutdown = false;

            #endregion // allowShutdown Variable

            #endregion // AllowShutdown Property

            #region SetManager Method

            public void SetManager(CommonInstallManager yourManager, ProcessInfoCollection yourProcesses,
                ProcessInfo yourIisProcess, bool shouldStopIis)
            {
                this.manager = yourManager;
                this.processes = yourProcesses;
                this.iisProcess = yourIisProcess;
                this.stopIis = shouldStopIis;
            }

            #region manager Variable

            private CommonInstallManager manager = null;

            #endregion // manager Variable

            #region processes Variable

            private ProcessInfoCollection processes = null;

            #endregion // processes Variable

            #region iisProcess Variable

            private ProcessInfo iisProcess = null;

            #endregion // iisProcess Variable

            #region stopIis Variable

            private bool stopIis = false;

            #endregion // stopIis Variable

            #endregion // SetManager Method

            #region Parse Method

            public override void Parse(string[] args)
            {
                base.Parse(args);
                // Reads the allowShutdown command-line option; when the option is absent the
                // current value is kept.
                this.allowShutdown = CommandLine.GetOptionValue<bool>(args, "allowShutdown", this.allowShutdown);
            }

            #endregion // Parse Method

            #region Pages Method

            /// <summary>
            /// Iterator over three slots: the IIS page, the remote page and the local shutdown
            /// page. It yields only the pages that apply. A forward entry starts at slot 0 and
            /// clears the grant. Entering through Back starts at slot 2 and walks down. Leaving
            /// past slot 2 grants shutdown, and leaving below slot 0 exits without granting.
            /// </summary>
            public IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
            {
                bool stopIisIsRunning = stopIis && iisProcess.Status == ProcessInfoStatus.Running;
                // When IIS is running it is also in the list, so it is taken out of the count.
                // Example: IIS plus one service gives CountRunning 2 > 1 and the shutdown page
                // shows; IIS alone gives 1 and no page.
                bool stopNonIisProcesses = stopIisIsRunning ? processes.CountRunning > 1 : processes.CountRunning > 0;

                const int iisPageStep = 0;
                const int remotePageStep = 1;
                const int shutdownPageStep = 2;

                int step = iisPageStep;

                if (sequence.MostRecentResult == WizardResult.Back)
                {
                    step = shutdownPageStep;
                }
                else
                {
                    // Forcing false here means the grant comes only from finishing this forward
                    // pass.
                    this.allowShutdown = false;
                }

                // Direction is read again after each slot, so Back on any page reverses the walk.
                // A slot with no page keeps the direction of the latest result. Forward through
                // all slots ends at 3, and Back from slot 0 ends at -1.
                while (step >= iisPageStep && step <= shutdownPageStep)
                {
                    if (step == iisPageStep)
                    {
                        if (stopIisIsRunning)
                        {
                            yield return new ShutdownIISPage();
                        }
                    }
                    else if (step == remotePageStep)
                    {
                        // Shown at most once per settings object, only on the server machine and
                        // only when the server feature is at Installed or beyond. The flag is
                        // never cleared, so returning to this slot later skips it.
                        if (manager.IsLocalServer && !alreadyDisplayedRemotePage)
                        {
                            ServerFeature serverFeature = manager.Features.Find<ServerFeature>();
                            if (serverFeature != null && serverFeature.State >= FeatureState.Installed)
                            {
                                alreadyDisplayedRemotePage = true;
                                // On a forward pass this passes false, because allowShutdown was
                                // cleared on entry.
                                yield return new ShutdownRemotePage(this.allowShutdown);
                            }
                        }
                    }
                    else if (stopNonIisProcesses)
                    {
                        yield return new ShutdownPage(processes);
                    }

                    step += sequence.MostRecentResult == WizardResult.Back ? -1 : 1;
                }

                // The walk went back past the first slot, so the grant stays unset.
                if (step < iisPageStep)
                {
                    yield break;
                }

                // Reached only when step passes 2, meaning the user moved forward through every
                // applicable page.
                this.allowShutdown = true;
            }

            #region alreadyDisplayedRemotePage Variable

            private bool alreadyDisplayedRemotePage = false;

            #endregion // alreadyDisplayedRemotePage Variable

            #endregion // Pages Method

        }

        #endregion // WelleTecShutdownSettings Class

        #region Constructor

        public WelleTecShutdown()
        {
            Name = loc.Get("Name", "WelleTec Shutdown");
            Description = loc.Get("Description", "Stops WelleTec services and applications.");
        }

        #endregion // Constructor

        #region Enabled Property

        public bool Enabled
        {
            get { return this.enabled; }
            // Setting false is ignored.
            set { if(value) this.enabled = true; }
        }

        #endregion // Enabled Property

        #region IncludeIIS Property

        public WelleTecShutdownIISInclusion IncludeIIS
        {
            get { return this.includeIis; }
            // Compares the enum's underlying order, so a lower level set after a higher one is
            // dropped.
            set { if(value > includeIis) this.includeIis = value; }
        }

        /// <summary>
        /// IIS is stopped when the inclusion is Included, when it is IncludedIfConfiguring and
        /// WebAppConfigurationMode is Automatic, or on any upgrade, whatever the inclusion level is.
        /// </summary>
        private bool ShouldStopIis
        {
            get
            {
                return
                    this.includeIis == WelleTecShutdownIISInclusion.Included
                    || (
                        this.includeIis == WelleTecShutdownIISInclusion.IncludedIfConfiguring
                        && Manager.Settings.WebAppConfigurationMode == WebAppConfigurationMode.Automatic
                    )
                    || Manager.Settings.IsUpgrade;
            }
        }

        #endregion // IncludeIIS Property

        #region Processes Property

        public ProcessInfoCollection Processes
        {
            get { return this.processes; }
        }

        /// <summary>
        /// A single IIS entry that CacheProcesses adds to or removes from processes, so Contains
        /// and Remove always see the same instance.
        /// </summary>
        private readonly ProcessInfo iisProcess = new IisServiceInfo();
        private readonly ProcessInfoCollection processes = new ProcessInfoCollection();

        #endregion // Processes Property

        #region MySettings Method

        protected override TaskSettings MySettings
        {
            get { return this.mySettings; }
            // The cast throws InvalidCastException unless the assigned settings are a
            // WelleTecShutdownSettings.
            set { this.mySettings = (WelleTecShutdownSettings)value; }
        }

        private WelleTecShutdownSettings mySettings = new WelleTecShutdownSettings();

        #endregion // MySettings Method

        #region StatusText Method

        public override string StatusText
        {
            get
            {
                // Complete shows "Not Required". Run and RequiresUserAction show "Required". Any
                // other verdict uses the base text.
                switch (Verdict)
                {
                    case TaskVerdict.Complete:
                        return NotNeededText;
                    case TaskVerdict.Run:
                    case TaskVerdict.RequiresUserAction:
                        return MustShutdownText;
                }

                return base.StatusText;
            }
        }

        #endregion // StatusText Method

        #region OnPreflight Method

        /// <summary>
        /// When enabled, rebuilds PreTasks. At IncludedIfConfiguring it adds the shared
        /// ChooseWebAppConfig task and returns true without checking processes, since ShouldStopIis
        /// at that level depends on WebAppConfigurationMode. Otherwise it returns whether anything
        /// is running. Disabled always gives false.
        /// </summary>
        protected override bool OnPreflight()
        {
            bool result = false;

            if (enabled)
            {
                // Clearing first keeps repeated preflights from adding the pretask twice.
                this.PreTasks.Clear();

                if (includeIis == WelleTecShutdownIISInclusion.IncludedIfConfiguring)
                {
                    this.PreTasks.Add(SharedTasks.Get<ChooseWebAppConfig>());
                    result = true;
                }
                else
                {
                    this.CacheProcesses();
                    result = this.IsAnythingToShutdown();
                }
            }

            return result;
        }

        #endregion // OnPreflight Method

        #region Pages Method

        /// <summary>
        /// Refreshes the processes. If any are still running, it gives the settings object the
        /// current manager, list, IIS entry and IIS decision before handing over to its pages;
        /// otherwise it returns no pages.
        /// </summary>
        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            CacheProcesses();

            if (IsAnythingToShutdown())
            {
                mySettings.SetManager(this.Manager, this.processes, this.iisProcess, this.ShouldStopIis);
                return mySettings.Pages(sequence);
            }

            return WizardSequence.EmptySequence.Pages(sequence);
        }

        #endregion // Pages Method

        #region OnEvaluate Method

        /// <summary>
        /// Disabled, or nothing running, gives Complete. With processes running, it gives Run and a
        /// 90-second estimate only when AllowShutdown was granted; otherwise it gives
        /// RequiresUserAction with the shutdown message.
        /// </summary>
        protected override TaskVerdict OnEvaluate()
        {
            TaskVerdict verdict = TaskVerdict.Complete;

            if (enabled)
            {
                this.CacheProcesses();

                if (IsAnythingToShutdown())
                {
                    if (mySettings.AllowShutdown)
                    {
                        verdict = TaskVerdict.Run;
                        this.ExpectedRunDuration = TimeSpan.FromSeconds(90);
                    }
                    else
                    {
                        this.UserMessage = loc.Get("MustShutdownWelleTec", "You must shutdown all WelleTec services on this computer as well as remote WelleTec services such as those found on Remote Workservers and Remote DocTransports. For more information, see the WelleTec Installation Guide.");
                        verdict = TaskVerdict.RequiresUserAction;
                    }
                }
            }

            return verdict;
        }

        #endregion // OnEvaluate Method

        #region OnRun Method

        protected override void OnRun(ITaskFeedback feedback)
        {
            base.OnRun(feedback);

            feedback.Message = loc.Get("ProgressMessage", "Shutting down services and applications");
            feedback.Progress.ExpectedDuration = this.ExpectedRunDuration;

            // Stops only the entries running at this moment, using the configured service timeout.
            // ExpectedRunDuration comes from OnEvaluate.
            this.processes
                .GetRunningProcesses()
                .Stop(Manager.Settings.ServiceTimeout);
        }

        #endregion // OnRun Method

        #region Private Methods

        private void CacheProcesses()
        {
            // The list is filled only while empty, so later calls reuse it. If pruning leaves it
            // empty and no IIS entry is added, the next call fills it again.
            if (this.processes.Count == 0)
            {
                this.processes.Add(WelleTecProcessInfos.All);
                this.processes.RemoveNonExistantServices();
            }

            bool shouldStopIis = this.ShouldStopIis;

            // Membership changes only when it differs from ShouldStopIis, which can shift between
            // calls as the configuration mode changes. This keeps IIS from being added twice.
            if (shouldStopIis != this.processes.Contains(this.iisProcess))
            {
                if (shouldStopIis)
                    this.processes.Add(this.iisProcess);
                else
                    this.processes.Remove(this.iisProcess);
            }

            // Every call ends by refreshing states, so counts taken right after reflect the
            // machine now.
            this.processes.Refresh(Manager.Settings.ServiceTimeout);
        }

        private bool IsAnythingToShutdown()
        {
            ProcessInfoCollection stoppedProcesses = this.processes.GetStoppedProcesses();
            // Everything not returned by GetStoppedProcesses counts as running. Example: 5 entries
            // with 3 stopped gives 2, so the result is true.
            int actualRunningProcesses = this.processes.Count - stoppedProcesses.Count;

            return actualRunningProcesses > 0;
        }

        #endregion // Private Methods
    }
}
