/*
 * Restarts the product's services and processes that the injected shutdown task recorded, sharing
 * and changing that task's Processes collection. Preflight mirrors the shutdown task's
 * RequiresUserInput. The evaluate step returns Run whenever that list exists, using the service
 * timeout as the estimate. On a modify install, the run step also starts any installed service
 * missing from the list and adds it. It then drops Application-type entries and starts what
 * remains with Restore set.
 */
using System.Collections.Generic;

using WelleTec.Tools.UI.Wizard;
using Fax.Installation;
using WelleTec.Tools.Database;
using WelleTec.Tools.Text;
using WelleTec.Tools.Configuration;
using System;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
    public class WelleTecStartup : CommonInstallTask
    {
        /// <summary>
        /// Shared with the shutdown task. This task adds and removes entries in its Processes
        /// collection.
        /// </summary>
        private readonly WelleTecShutdown shutdown;

        #region Static Fields

        private static readonly Localizer loc = new Localizer();
        /// <summary>
        /// Resolved once when the class is first used, not per instance.
        /// </summary>
        private static readonly string NotNeededText = loc.Get("NotNeeded", "Not Required");
        private static readonly string MustStartText = loc.Get("MustStartup", "Required");
        #endregion

        /// <summary>
        ///     Inject the shutdown task so we may reference its data (the list of processes).
        /// </summary>
        public WelleTecStartup(WelleTecShutdown shutdown)
        {
            this.shutdown = shutdown;
            Name = loc.Get("Name", "WelleTec Startup");
            Description = loc.Get("Description", "Starts WelleTec services and application.");
        }

        public override string StatusText
        {
            get
            {
                // Complete is shown as "Not Required" and Run as "Required"; other verdicts use
                // the base text.
                if (this.Verdict == TaskWizard.TaskVerdict.Complete)
                    return NotNeededText;
                if (this.Verdict == TaskWizard.TaskVerdict.Run)
                    return MustStartText;
                return base.StatusText;
            }
        }

        protected override bool OnPreflight()
        {
            return shutdown.RequiresUserInput;
        }

        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            // Adds no wizard pages.
            return WelleTec.Tools.UI.Wizard.WizardSequence.EmptySequence.Pages(sequence);
        }

        protected override TaskWizard.TaskVerdict OnEvaluate()
        {
            // A non-null list gives Run even when the list is empty.
            if (shutdown.Processes != null)
            {
                this.ExpectedRunDuration = this.Manager.Settings.ServiceTimeout;
                return TaskWizard.TaskVerdict.Run;
            }
            return TaskWizard.TaskVerdict.Complete;
        }

        protected override void OnRun(TaskWizard.ITaskFeedback feedback)
        {
            base.OnRun(feedback);

            feedback.Message = loc.Get("ProgressMessage", "Starting services");
            feedback.Progress.ExpectedDuration = this.ExpectedRunDuration;

            // Fix the process list so we exclude non-installed services on upgrades.
            if (Manager.Settings.IsModify)
            {
                // The collection initializer passes the whole known-process set through Add.
                ProcessInfoCollection mylist = new ProcessInfoCollection { WelleTec.Tools.Configuration.WelleTecProcessInfos.All };

                mylist.RemoveNonExistantServices ();
                // Missing services are removed before the refresh, so only installed services are
                // compared against the recorded list.
                mylist.Refresh (Manager.Settings.ServiceTimeout);

                foreach(ProcessInfo p in mylist)
                {
                    bool bFound = false;
                    foreach(ProcessInfo p2 in this.shutdown.Processes)
                    {
                        // Matching is by ServiceName only. A match is left for the final Start
                        // below.
                        if(p.ServiceName == p2.ServiceName)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if(!bFound)
                    {
                        // An unmatched service is marked as running before stop, started at once
                        // with the service timeout, and appended to the shared list.
                        p.StatusBeforeStop = ProcessInfoStatus.Running;
                        p.Start(true, this.Manager.Settings.ServiceTimeout);
                        this.shutdown.Processes.Add(p);
                    }
                }
            }

            // Exclude restoring the procmon since it is started by other procs.
            ProcessInfoCollection localcollection = new ProcessInfoCollection();
            // Application entries are gathered first and removed in a second loop, so the
            // collection is not changed inside the foreach that walks it.
            foreach (ProcessInfo p in shutdown.Processes)
            {
                if(p.Type == ProcessInfoType.Application)
                {
                    localcollection.Add(p);
                }
            }
            foreach(ProcessInfo p in localcollection)
            {
                shutdown.Processes.Remove(p);
            }
            // Restore is switched on just before the final Start over the remaining entries.
            this.shutdown.Processes.Restore = true;
            this.shutdown.Processes.Start(this.Manager.Settings.ServiceTimeout);
        }
    }
}
