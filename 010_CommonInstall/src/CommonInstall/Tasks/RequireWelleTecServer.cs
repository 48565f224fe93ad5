/*
 * Decides which WelleTec server the install uses and checks that it can be reached with the
 * required access. On an upgrade the name comes from saved install settings in the registry. On a
 * local server it is this machine. Otherwise the task stays visible and shows a page that collects
 * the server name and related paths and servers. OnRun then validates the chosen server against
 * the accumulated Requirements.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

using TaskWizard;

using CommonInstall.Features;
using CommonInstall.Pages;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.UI.Wizard;
using WelleTec.Tools.Validation;

namespace CommonInstall.Tasks
{
    public class RequireWelleTecServer : CommonInstallTask
    {
        #region Localization

        private static readonly Localizer loc = new Localizer();

        #endregion // Localization

        #region Constructor

        public RequireWelleTecServer()
        {
            Name = loc.Get("Name", "WelleTec Server");
            Description = loc.Get("Description", "A WelleTec Server is required.");
        }

        #endregion // Constructor

        #region Requirements Property

        public ServerAccessRequirements Requirements
        {
            get { return this.requirements; }
            // ORs the value in, so flags are only added. Assigning None changes nothing, and
            // setting A then B leaves A|B.
            set { this.requirements |= value; }
        }

        #region requirements Variable

        private ServerAccessRequirements requirements = ServerAccessRequirements.None;

        #endregion // requirements Variable

        #endregion // Requirements Property

        #region CheckNeedsInput Method

        /// <summary>
        /// Input is needed only on a fresh install on a machine that is not itself the server.
        /// </summary>
        private bool CheckNeedsInput()
        {
            return !Manager.Settings.IsUpgrade
                && !Manager.IsLocalServer;
        }

        #endregion // CheckNeedsInput Method

        #region OnPreflight Method

        protected override bool OnPreflight()
        {
            bool checkNeedsInput = CheckNeedsInput();
            // Visibility and the preflight result always match, so the task is hidden exactly when
            // no input is needed.
            this.Visible = checkNeedsInput;

            return checkNeedsInput;
        }

        #endregion // OnPreflight Method

        #region OnEvaluate Method

        protected override TaskVerdict OnEvaluate()
        {
            // An upgrade of a client-only MSI completes without reading or setting the server
            // name.
            if (Manager.Settings.IsUpgrade && Manager.Settings.IsClientOnlyMsi)
            {
                return TaskVerdict.Complete;
            }

            TaskVerdict verdict;
            if (Manager.Settings.IsUpgrade)
            {
                string registryControl = RegistryUtil.MakeRemotePath(string.Empty, @"\HKLM\SOFTWARE\WelleTec\Install\Settings");
                // Falls back to this machine's name when the stored value is missing.
                Manager.Settings.WelleTecServerName = RegistryUtil.GetValue<string>(registryControl, "WelleTecServerName", Environment.MachineName);
                verdict = TaskVerdict.Complete;
            }
            else if(Manager.IsLocalServer)
            {
                Manager.Settings.WelleTecServerName = Environment.MachineName;
                verdict = TaskVerdict.Complete;
            }
            else
            {
                // Run leaves the server name to be filled in by Pages and checked in OnRun.
                verdict = TaskVerdict.Run;
            }

            return verdict;
        }

        #endregion // OnEvaluate Method

        #region OnRun Method

        protected override void OnRun(TaskWizard.ITaskFeedback feedback)
        {
            base.OnRun(feedback);

            // Uses the name stored by OnEvaluate or Pages, together with the flags gathered
            // through Requirements.
            var v = new ServerAccessValidator(Manager.Settings.WelleTecServerName);
            v.Requirements = requirements;
            v.DemandRequirements();
        }

        #endregion // OnRun Method

        #region Pages Method

        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
            // The page is created once and reused, so going back and forward keeps the user's
            // entries. Its starting server name and requirement flags are those in effect at the
            // first call.
            if (serverPage == null)
            {
                serverPage = new WelleTecServerPage(Manager.Settings.WelleTecServerName);
                serverPage.ServerAccessRequirements = this.requirements;
            }
            yield return serverPage;

            // In this iterator the code below runs only when the wizard asks for the next item
            // after the page. On Back, nothing is copied into the settings.
            if (sequence.MostRecentResult == WizardResult.Back)
            {
                yield break;
            }

            // Copies the page's answers into the shared settings that later tasks and OnRun read.
            Manager.Settings.WelleTecServerName = serverPage.WelleTecServer;
            Manager.Settings.RemoteImageFolder = serverPage.ImageFolderPath;
            Manager.Settings.DocTransportQueueServer = serverPage.DtQueueServer;
            Manager.Settings.LicensingServerName = serverPage.LicensingServer;
        }

        private WelleTecServerPage serverPage = null;

        #endregion // Pages Method

    }
}
